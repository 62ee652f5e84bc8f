/*
 * Builds, for one property of an entity instance, a Blazor component type and the parameter
 * dictionary to render it with. The constructor picks the component: one named in the form-item
 * attribute, an editable detail table for properties marked Navigate, otherwise a text field, with
 * enum properties switched to a select. Open generic components are then closed over the
 * property's element type. Value reads and writes the property on the wrapped instance by
 * reflection, and the ValueChanged callback writes edits back through it.
 */
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using BelraNo.Dataview;
using BelraNo.Extensions;
using Newtonsoft.Json.Linq;
using SqlSugar;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json.Nodes;

namespace BelraNo.Blazor.Components.DynamicDataFormItems
{
    public class DataFormItem<TDv> where TDv : BaseEntity, new()
    {
        private TDv Instance { get; set; }
        private PropertyInfo FieldInfo { get; set; }
        public string Title { get; set; }
        public Type ComponentType { get; set; }
        public Dictionary<string, object> ComponentProps { get; set; }

        public int OrderNum { get; set; }
        public DataFormItem(TDv obj, PropertyInfo field, DataviewFormItemAttribute? formItem )
        {
            Instance = obj;
            FieldInfo= field;
            Title = formItem?.Title ?? field.Name;
            OrderNum = formItem?.Order ?? 0;
            ComponentProps = new Dictionary<string, object>();
            Type valType = field.PropertyType;
            if (formItem?.ComponentType != null)
            {
                ComponentType = Microsoft.AspNetCore.Components.ComponentTableHelper.GetComponentTypeByName(formItem.ComponentType??"MTextField<>")??typeof(MTextField<>);
            }
            else
            {
                if (field.HasAttribute<Navigate>())
                {
                    if (Value==null)
                    {
						// For a Navigate property left null, an empty list built from the property
						// type's own generic arguments is stored on the entity, e.g. List<Order>
						// gives a new List<Order>. The table's Items and the entity then share one
						// list object.
						Value = Activator.CreateInstance(typeof(List<>).MakeGenericType(valType.GetGenericArguments()));
					}
					ComponentType = typeof(TalratroDataviewDetailEditTable<>);
                    ComponentProps.Add("Items", Value);
					ComponentProps.Add("Title", Title);
					ComponentProps.Add("AutoLoad",false);
				}
                else
				{
					ComponentType = typeof(MTextField<>);
				}
            }
            if(ComponentType != typeof(TalratroDataviewDetailEditTable<>))
            {
				// CreateEventCallback<T> is private and generic, so it is found by reflection and
				// closed over the property type; e.g. an int property yields EventCallback<int>,
				// matching the component's value type.
				MethodInfo? methodInfo = GetType().GetMethod("CreateEventCallback", BindingFlags.Instance | BindingFlags.NonPublic)?.MakeGenericMethod(new Type[] { valType });
                
				ComponentProps.Add("Label", Title);
				// The value is read once here; later edits reach the entity through ValueChanged
				// but leave this dictionary entry unchanged.
				ComponentProps.Add("Value", Value);
				ComponentProps.Add("HideDetails",new StringBoolean("auto"));
				ComponentProps.Add("ValueChanged", methodInfo?.Invoke(this, null));
				// This check runs after the component is chosen, so an enum property becomes a
				// select even when the attribute names another component.
				if (field.PropertyType.IsEnum)
				{
					ComponentType = typeof(TalratroDataSelect<>);
				}
				BindSelectDvsAttribute? bindDv = field.GetCustomAttribute<BindSelectDvsAttribute>(true);
				if (bindDv != null)
				{
					ComponentProps.Add("BindDv", bindDv.DvType);
					ComponentProps.Add("BindValueField", bindDv.ValueFieldName);
					ComponentProps.Add("BindLabelField", bindDv.LabelFieldName);


				}
			}
			// Open generic components are closed over the element type: the value type for
			// dictionaries, the item type for other generic collections, else the property type
			// itself, e.g. List<Order> gives TalratroDataviewDetailEditTable<Order>.
			if(ComponentType.IsGenericType)
            {
                Type argType = valType;
                var typeArgs = argType.GetGenericArguments();
                if (typeof(IDictionary).IsAssignableFrom(argType) && typeArgs.Length > 0)
                {
                    argType = typeArgs[1];
                }
                else if (typeof(IEnumerable).IsAssignableFrom(argType) && typeArgs.Length > 0)
                {
                    argType= typeArgs[0];
				}
				ComponentType = ComponentType.MakeGenericType(new Type[] { argType });
			}
            
		}
		/// <summary>
		/// Reads and writes go straight to the property on Instance, so every change made here is a
		/// change to the entity itself.
		/// </summary>
		public object? Value
        {
            get
            {
                return FieldInfo.GetValue(Instance);
            }
            set
            {
                FieldInfo.SetValue(Instance, value);
            }
        }
        private EventCallback<T> CreateEventCallback<T>()
        {
            return EventCallback.Factory.Create<T>(this, v =>
            {
                Value = v;

            });
        }

    }
}
