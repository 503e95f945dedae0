/*
 * Saves a contact note at /ContactNotes/, using POST when isNew is true and PUT otherwise; it
 * rethrows an exception on the response and reports success only for 200 or 201.
 */
using ZalveTo.Recruitment.Core.Domain;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
	public class SaveContactNoteAPICall : TNBaseAPICall
	{
		public SaveContactNoteAPICall()
		{
			MockResponse = false;
		}

		public async Task<bool> SaveNote(ContactNote note, bool isNew)
		{
			Rest.IRestResponse resp;
			if (isNew)
			{
				resp = await PostAsync("/ContactNotes/", note, HttpMethod.Post);
			}
			else
			{
				resp = await PostAsync("/ContactNotes/", note, HttpMethod.Put);
			}
			if (resp.Exception != null)
			{
				throw resp.Exception;
			}

			return resp.HttpStatusCode == HttpStatusCode.OK || resp.HttpStatusCode == HttpStatusCode.Created;
		}
	}
}
