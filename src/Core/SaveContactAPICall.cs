/*
 * Sends a contact to /Contacts/ with PUT; on 200 or 201 it returns the contact parsed from the
 * reply, otherwise null plus the ApiError message, and an exception on the response is rethrown.
 */
using ZalveTo.Recruitment.Core.Domain;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Rest.Deserialization;

namespace ZalveTo.Recruitment.Core
{
	public class SaveContactAPICall : TNBaseAPICall
	{
		public SaveContactAPICall()
		{
			MockResponse = false;
		}

		public async Task<Tuple<Contact, string>> SaveContact(Contact contact)
		{
			var resp = await PostAsync("/Contacts/", contact, HttpMethod.Put);
			if (resp.Exception != null)
			{
				throw resp.Exception;
			}

			var deserializer = new JsonNetDeserializer();
			string msg = null;
			Contact newContact = null;

			// Any other status, including other 2xx codes such as 204, goes to the error branch
			// and is parsed as ApiError.
			if (resp.HttpStatusCode == HttpStatusCode.OK ||
				resp.HttpStatusCode == HttpStatusCode.Created)
			{
				newContact = await deserializer.DeserializeAsync<Contact>(resp.RawContent);
			}
			else
			{
				var error = await deserializer.DeserializeAsync<ApiError>(resp.RawContent);
				msg = error.Message;
			}

			return new Tuple<Contact, string>(newContact, msg);
		}
	}
}
