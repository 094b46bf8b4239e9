using Android;
using DrariVia.Api;
using DrariVia.Function;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DrariVia.Tests
{
    /// <summary>
    /// Each test gets the API stand-in on a port of its own with fresh seed data, and the app started
    /// the way the launcher starts it (MainActivity on the stand-in's main loop). Steps run on that loop.
    /// </summary>
    public abstract class AppHarness : IDisposable
    {
        protected const string Mobile = "09121234567";
        protected const string Password = "1234";
        protected WebApplication Api;
        protected Store Store;
        protected readonly string Url;

        protected AppHarness()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            StaticVariable.AddressApi = Url + "/api/";
            StaticVariable.addressSite = Url + "/";
            // A fresh start, as a new process would have: no customer, no cached groups, no connections kept.
            StaticVariable.ClearInformation();
            StaticVariable.list_group_product.Clear();
            StaticVariable.client = new System.Net.Http.HttpClient();
            StartApi();
            AndroidHost.Start("DrariVia.Droid");
        }

        protected void StartApi()
        {
            Api = ShopApi.Build(Url);
            Api.StartAsync().GetAwaiter().GetResult();
            Store = Api.Services.GetRequiredService<Store>();
        }

        protected void StopApi()
        {
            Api.StopAsync().GetAwaiter().GetResult();
            Api.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            try
            {
                // Popups left open close on the app that showed them, before its loop stops.
                Run(() => { while (Popups.Count > 0) PopupNavigation.Instance.PopAsync().Wait(); });
            }
            finally
            {
                AndroidHost.Stop();
                StopApi();
            }
        }

        protected static void Run(Action step) => AndroidHost.Run(step);
        protected static T Run<T>(Func<T> step) => AndroidHost.Run(step);
        protected static void Run(Func<Task> step) => AndroidHost.Run(step);
        protected static T Run<T>(Func<Task<T>> step) => AndroidHost.Run(step);

        /// <summary>Waits until the condition, read on the main loop, holds.</summary>
        protected static void Until(Func<bool> condition, string what = "the condition", int seconds = 15)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Waited in vain for " + what);
                Thread.Sleep(30);
            }
        }

        /// <summary>The rows a list shows, once it shows count of them.</summary>
        protected static List<T> Rows<T>(ListView list, int count)
        {
            Until(() => list.ItemsSource is IEnumerable rows && rows.Cast<T>().Count() == count, count + " rows");
            return Run(() => ((IEnumerable)list.ItemsSource).Cast<T>().ToList());
        }

        /// <summary>Posts a basket line as ProductPage does; gives the customer key of the reply.</summary>
        protected static int AddLine(string json) => Run(async () =>
        {
            var reply = await StaticVariable.client.PostAsync(StaticVariable.AddressApi + "SalesFactorDetailAdd", new StringContent(json, Encoding.UTF8, "application/json"));
            reply.EnsureSuccessStatusCode();
            return JObject.Parse(await reply.Content.ReadAsStringAsync()).Value<int>("pk_customer");
        });

        protected static IReadOnlyList<PopupPage> Popups => PopupNavigation.Instance.PopupStack;

        /// <summary>Waits until no loading dialog is shown.</summary>
        protected static void Idle()
        {
            Thread.Sleep(50);
            Until(() => !Popups.Any(p => p.GetType().Name == "MaterialLoadingDialog"), "the loading dialogs to close");
        }

        protected static NavigationPage Nav => (NavigationPage)Application.Current.MainPage;

        /// <summary>The page a user sees: the top of the innermost navigation stack (the menu's detail is a NavigationPage of its own).</summary>
        protected static Page Top
        {
            get
            {
                Page page = Nav.CurrentPage;
                while (page is MasterDetailPage menu && menu.Detail is NavigationPage detail)
                    page = detail.CurrentPage;
                return page;
            }
        }

        /// <summary>The page on top of the navigation stack, once it is of type T.</summary>
        protected static T Current<T>() where T : Page
        {
            Until(() => Top is T, typeof(T).Name + " to show");
            Idle();
            return Run(() => (T)Top);
        }

        protected static T Find<T>(Element page, string name) => Run(() => page.FindByName<T>(name));

        protected static void Tap(View view) => Run(() => ((TapGestureRecognizer)view.GestureRecognizers.First(g => g is TapGestureRecognizer)).SendTapped(view));

        protected static void Click(IButtonController button) => Run(() => button.SendClicked());

        protected static void Type(XF.Material.Forms.UI.MaterialTextField field, string text) => Run(() => field.Text = text);

        /// <summary>The popup on top, once it is of type T.</summary>
        protected static T Popup<T>() where T : PopupPage
        {
            Until(() => Popups.LastOrDefault() is T, typeof(T).Name + " to pop up");
            return Run(() => (T)Popups.Last());
        }

        /// <summary>Answers the alert on top: yes or no (a warning's only button is no).</summary>
        protected static string Answer(bool yes)
        {
            var alert = Popup<Pages.Popup.PageAlert>();
            string message = Find<Label>(alert, "lbl_message").Text;
            Click(Find<Button>(alert, yes ? "btn_yes" : "btn_no"));
            Until(() => !Popups.Contains(alert), "the alert to close");
            return message;
        }

        /// <summary>Picks a row of the selection dialog on top by its text.</summary>
        protected static void Choose(string text)
        {
            Until(() => Popups.LastOrDefault()?.GetType().Name == "MaterialSelectDialog", "the selection dialog");
            var dialog = Popups.Last();
            Tap(Run(() => Descendants(dialog).OfType<Label>().First(l => l.Text == text && l.GestureRecognizers.Count > 0)));
        }

        protected static IEnumerable<Element> Descendants(Element element)
        {
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (Element inner in Descendants(child))
                    yield return inner;
            }
        }

        protected static Pages.MainPage Menu => Run(() => (Pages.MainPage)Nav.RootPage);

        /// <summary>The main page's tabs, once the home tab has loaded.</summary>
        protected static Pages.MainPageTab Home()
        {
            Until(() => Top is Pages.MainPageTab tab && tab.Title == "صفحه اصلی", "the home tab");
            Idle();
            return Run(() => (Pages.MainPageTab)Top);
        }

        /// <summary>Logs in through the login page as the seed's registered customer.</summary>
        protected void LogIn()
        {
            Home();
            Run(() => Nav.PushAsync(new Pages.LogInPage()));
            var page = Current<Pages.LogInPage>();
            Type(Find<XF.Material.Forms.UI.MaterialTextField>(page, "txt_mobile"), Mobile);
            Type(Find<XF.Material.Forms.UI.MaterialTextField>(page, "txt_password"), Password);
            Click(Find<Button>(page, "btn_enter"));
            Home();
        }
    }
}
