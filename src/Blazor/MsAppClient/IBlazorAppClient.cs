/*
 * Client-side contract for the app's client id and base path, and for navigation to URLs, named
 * pages, login and home.
 */
using BlazorComponent;
using Masa.Blazor;
using OneOf;
using System.Text.Json;

namespace BelraNo.Blazor.MsAppClient
{
    //客户端接口
	public interface IBlazorAppClient 
    {
        public string ClientId { set; get; }
        public string BasePath { get; }
        /// <summary>
        /// When forceLoad is true the browser reloads the page instead of routing inside the app.
        /// </summary>
        public void NavigationToUrl(string url, bool forceLoad=false);
        public void NavigationTo(string pageName, PageParams? args=null);
        public void ToLoginPage();
        public void ToHomePage();
    }
	
    
}
