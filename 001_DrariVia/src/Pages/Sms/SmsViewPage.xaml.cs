/*
 * Shows one SMS's header and body, and for an unread message posts the customer key and SMS key to
 * the CustomerSmsInsert endpoint. A non-OK reply shows its Message in a warning popup, and any
 * exception goes to the shared error popup.
 */
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Sms {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SmsViewPage : ContentPage {
		public SmsViewPage(Models.Sms row_sms) {
			InitializeComponent();
			lbl_body.Text = row_sms.Body;
			lbl_header.Text = row_sms.Header;

			if (row_sms.Is_read == false) {
				// This async void call is not awaited, so the page shows before the request ends,
				// and its errors are handled only inside UpdateAsync.
				UpdateAsync(row_sms.Pkey);
			}
		}

		private async void UpdateAsync(int pk_sms) {
			try {
				// Convert.ToInt32 throws on non-numeric stored text, which lands in the catch
				// below.
				int pkey = Convert.ToInt32(Function.File.ReadFromFile(Enum.VariableFile.Pk_customer));
				Uri address = new Uri(string.Format(Function.StaticVariable.AddressApi + "CustomerSmsInsert", string.Empty));
				JObject json = new JObject {
					{ "Pkey" , pkey},
					{ "Pkey2" , pk_sms}
				};
				HttpContent content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
				HttpResponseMessage response = await Function.StaticVariable.client.PostAsync(address, content);
				var responseContent = response.Content;
				string responseString = await responseContent.ReadAsStringAsync();
				if (response.StatusCode == HttpStatusCode.OK) {
				}
				else {
					// The error body must be JSON with a Message string, or parsing throws into
					// the catch.
					JObject data = JObject.Parse(responseString);
					await PopupNavigation.Instance.PushAsync(new PageAlert(data["Message"].Value<string>(), Enum.TypeAlert.Warning), true);
				}

				content.Dispose();
				response.Dispose();
				responseContent.Dispose();
			}
			catch (Exception ex) {
				PageAlertNoConnection page_alert = new PageAlertNoConnection();
				await Function.Popup.Message_try_catchAsync(ex);
			}
		}
	}
}
