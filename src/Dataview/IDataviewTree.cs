/*
 * Node contract read by the tree view for a node's icon, key, label and children.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Claims;

namespace BelraNo.Dataview
{
    public interface IDataviewTree<T>
    {
        public string GetIcon();
        public long GetValue();
        public string GetLabel();
        public List<T> GetChildren();

    }
}
