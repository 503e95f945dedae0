// Stands in for the app's back end: contacts, IMD lookups, notes, campaign videos, campaigns and favourites.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Stubs.Server
{
    public static class EndpointsCrm
    {
        public static void Map(WebApplication app, Store store)
        {
            app.MapGet("/api/Contacts/{type:int}", (HttpContext ctx, int type) =>
            {
                lock (store)
                    return H.Json(ctx, store.Contacts.Where(c => c.Owner == H.User(ctx).Username && c.ContactType == type)
                        .OrderBy(c => c.LastName).ThenBy(c => c.FirstName).ToList());
            });
            app.MapPost("/api/Contacts", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                var c = ReadContact(body);
                // a body without ContactType is an IMD when it carries an IMD number
                if (H.Get(body, "ContactType") == null) c.ContactType = H.Blank(c.ContactIMDNum) ? 0 : 1;
                lock (store)
                {
                    c.ContactId = store.NextId("contact");
                    c.Owner = H.User(ctx).Username;
                    store.Contacts.Add(c);
                    return H.Json(ctx, c, 201);
                }
            });
            app.MapPut("/api/Contacts", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                var c = ReadContact(body);
                lock (store)
                {
                    var stored = store.ContactOf(H.User(ctx), c.ContactId);
                    if (H.Get(body, "ContactType") == null) c.ContactType = stored.ContactType;
                    c.Owner = stored.Owner;
                    store.Contacts[store.Contacts.IndexOf(stored)] = c;
                    return H.Json(ctx, c);
                }
            });
            app.MapDelete("/api/Contacts/{id:int}", (HttpContext ctx, int id) =>
            {
                lock (store)
                {
                    var c = store.ContactOf(H.User(ctx), id);
                    store.Contacts.Remove(c);
                    store.Notes.RemoveAll(n => n.ContactId == id);
                    store.Campaigns.RemoveAll(x => x.ContactId == id);
                    return H.Json(ctx, new { Message = $"The contact {c.FirstName} {c.LastName} was deleted." });
                }
            });

            app.MapGet("/api/IMDLookups/{imdNo}", (HttpContext ctx, string imdNo) =>
            {
                var d = store.ImdDirectory.FirstOrDefault(x => Store.Norm(x.ContactIMDNum) == Store.Norm(imdNo))
                    ?? throw new ApiError(404, $"No IMD was found with the number {imdNo}.");
                var user = H.User(ctx);
                lock (store)
                {
                    // the IMD found joins the user's IMD contacts, once
                    var c = store.Contacts.FirstOrDefault(x => x.Owner == user.Username && Store.Norm(x.ContactIMDNum) == Store.Norm(imdNo));
                    if (c == null)
                    {
                        c = JObject.FromObject(d).ToObject<Contact>();
                        c.ContactType = 1;
                        c.ContactId = store.NextId("contact");
                        c.Owner = user.Username;
                        store.Contacts.Add(c);
                    }
                    return H.Json(ctx, c);
                }
            });

            app.MapGet("/api/ContactNotes/{contactId:int}", (HttpContext ctx, int contactId) =>
            {
                lock (store)
                {
                    store.ContactOf(H.User(ctx), contactId);
                    return H.Json(ctx, store.Notes.Where(n => n.ContactId == contactId).OrderByDescending(n => n.DateUpdated).ToList());
                }
            });
            app.MapPost("/api/ContactNotes", async (HttpContext ctx) =>
            {
                var n = ReadNote(await H.BodyObject(ctx));
                lock (store)
                {
                    store.ContactOf(H.User(ctx), n.ContactId);
                    n.ContactNoteId = store.NextId("note");
                    n.DateUpdated = DateTime.Now;
                    store.Notes.Add(n);
                    return H.Json(ctx, n, 201);
                }
            });
            app.MapPut("/api/ContactNotes", async (HttpContext ctx) =>
            {
                var n = ReadNote(await H.BodyObject(ctx));
                lock (store)
                {
                    var stored = NoteOf(store, H.User(ctx), n.ContactNoteId);
                    stored.Note = n.Note;
                    stored.DateUpdated = DateTime.Now;
                    return H.Json(ctx, stored);
                }
            });
            app.MapDelete("/api/ContactNotes/{id:int}", (HttpContext ctx, int id) =>
            {
                lock (store)
                {
                    store.Notes.Remove(NoteOf(store, H.User(ctx), id));
                    return H.Json(ctx, new { Message = $"The note {id} was deleted." });
                }
            });

            app.MapGet("/api/CampaignVideos/{contactType:int}", (HttpContext ctx, int contactType) =>
            {
                var user = H.User(ctx);
                lock (store)
                {
                    var mine = Campaigns(store, user).SelectMany(c => c.CampaignVideos).ToList();
                    return H.Json(ctx, store.Videos.Where(v => v.ContactTypes.Contains(contactType)).Select(v =>
                    {
                        var x = v.ToVideo();
                        x.Favorite = user.Favorites.Contains(v.VideoId);
                        // how much of it the user's campaign recipients watched, on average
                        x.TimeWatched = mine.Where(m => m.VideoId == v.VideoId).Select(m => m.TimeWatched).DefaultIfEmpty().Average();
                        return x;
                    }).OrderBy(v => v.GroupId).ThenBy(v => v.SortOrder).ToList());
                }
            });
            app.MapPost("/api/CampaignFavorites", async (HttpContext ctx) =>
            {
                var list = await H.Body(ctx) as JArray ?? throw new ApiError(400, "The favourites must be a list of {\"videoID\":n}.");
                var ids = list.Select(t => (int)H.Num(t, "videoID")).Distinct().ToList();
                var unknown = ids.FirstOrDefault(id => store.Videos.All(v => v.VideoId != id), -1);
                if (unknown != -1) throw new ApiError(400, $"No video was found with the id {unknown}.");
                lock (store) H.User(ctx).Favorites = ids;
                return H.Json(ctx, new { Message = $"{ids.Count} favourite videos saved." });
            });

            app.MapGet("/api/Campaigns/{contactId:int}", (HttpContext ctx, int contactId) =>
            {
                lock (store)
                {
                    store.ContactOf(H.User(ctx), contactId);
                    return H.Json(ctx, store.Campaigns.Where(c => c.ContactId == contactId).OrderByDescending(c => c.DateUpdated).ToList());
                }
            });
            app.MapPost("/api/Campaigns", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                var user = H.User(ctx);
                lock (store)
                {
                    var c = ReadCampaign(store, body, null);
                    store.ContactOf(user, c.ContactId);
                    c.CampaignId = store.NextId("campaign");
                    c.CampaignURL = "{server}/c/" + c.CampaignId;
                    if (H.Blank(c.FromName)) c.FromName = user.FullName;
                    store.Campaigns.Add(c);
                    return H.Json(ctx, c, 201);
                }
            });
            app.MapPut("/api/Campaigns", async (HttpContext ctx) =>
            {
                var body = await H.BodyObject(ctx);
                lock (store)
                {
                    var stored = store.CampaignOf(H.User(ctx), (int)H.Num(body, "CampaignId"));
                    var c = ReadCampaign(store, body, stored);
                    c.CampaignId = stored.CampaignId;
                    c.ContactId = stored.ContactId;
                    c.CampaignURL = stored.CampaignURL;
                    if (H.Blank(c.FromName)) c.FromName = stored.FromName;
                    store.Campaigns[store.Campaigns.IndexOf(stored)] = c;
                    return H.Json(ctx, c);
                }
            });
            app.MapDelete("/api/Campaigns/{id:int}", (HttpContext ctx, int id) =>
            {
                lock (store)
                {
                    var c = store.CampaignOf(H.User(ctx), id);
                    store.Campaigns.Remove(c);
                    return H.Json(ctx, new { Message = $"The campaign {c.CampaignName} was deleted." });
                }
            });
        }

        static Contact ReadContact(JObject body)
        {
            var c = body.ToObject<Contact>();
            if (H.Blank(c.FirstName)) throw new ApiError(400, "First Name is required.");
            if (H.Blank(c.Email) && H.Blank(c.Phone)) throw new ApiError(400, "Email or Phone is required.");
            if (c.ContactType != 0 && c.ContactType != 1) throw new ApiError(400, $"The contact type {c.ContactType} is unknown; use 0 (prospect) or 1 (IMD).");
            return c;
        }

        static ContactNote ReadNote(JObject body)
        {
            var n = body.ToObject<ContactNote>();
            if (H.Blank(n.Note)) throw new ApiError(400, "The note is empty.");
            n.Note = n.Note.Trim();
            return n;
        }

        static ContactNote NoteOf(Store store, User user, int noteId)
        {
            var n = store.Notes.FirstOrDefault(x => x.ContactNoteId == noteId);
            if (n == null || store.Contacts.All(c => c.ContactId != n.ContactId || c.Owner != user.Username))
                throw new ApiError(404, $"No note was found with the id {noteId}.");
            return n;
        }

        static IEnumerable<Campaign> Campaigns(Store store, User user) =>
            store.Campaigns.Where(c => store.Contacts.Any(x => x.ContactId == c.ContactId && x.Owner == user.Username));

        // The campaign as sent, its videos filled from the catalogue in the sent order; watched times are the server's.
        static Campaign ReadCampaign(Store store, JObject body, Campaign stored)
        {
            var c = body.ToObject<Campaign>();
            if (H.Blank(c.CampaignName)) throw new ApiError(400, "Campaign Name is required.");
            var sent = c.CampaignVideos ?? new List<CampaignVideo>();
            // sent SortOrders set the order when they are distinct, else the order of the list does
            if (sent.Select(v => v.SortOrder).Distinct().Count() == sent.Count) sent = sent.OrderBy(v => v.SortOrder).ToList();
            var videos = new List<CampaignVideo>();
            foreach (var v in sent)
            {
                var info = store.Videos.FirstOrDefault(x => x.VideoId == v.VideoId) ?? throw new ApiError(400, $"No video was found with the id {v.VideoId}.");
                if (videos.Any(x => x.VideoId == v.VideoId)) continue;
                var x = info.ToVideo();
                x.SortOrder = videos.Count + 1;
                x.TimeWatched = stored?.CampaignVideos.FirstOrDefault(s => s.VideoId == v.VideoId)?.TimeWatched ?? 0;
                videos.Add(x);
            }
            c.CampaignVideos = videos;
            c.CampaignName = c.CampaignName.Trim();
            c.DateUpdated = DateTime.Now;
            return c;
        }
    }
}
