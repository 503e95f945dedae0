/*
 * Video campaigns through their view models against stubs/Server: create, view and reorder,
 * send, edit, delete, favourites, an add or save refused or offline and opening one from an alert;
 * then the grouping rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Stubs.Phone;
using Xunit;
using ZalveTo;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Application;
using ZalveTo.Recruitment.ViewModels.Crm;
using QUABETO.Recruitment.Core.Helpers.UI;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Membership of the "App" collection makes xUnit run these tests one at a time with the other
    /// classes in that collection and hand each one the same AppFixture. This matters because
    /// CrmHost clears and reads static lists that every class shares.
    /// </summary>
    [Collection("App")]
    public class CampaignsTests
    {
        readonly AppFixture _app;
        /// <summary>
        /// A new host is built for every test, because xUnit creates a new instance per test. Its
        /// constructor logs in and wipes what earlier tests recorded.
        /// </summary>
        readonly CrmHost _host;
        /// <summary>
        /// A prospect created on the server for this test alone, so each campaign the test stores
        /// or reads belongs to a contact no other test touches.
        /// </summary>
        readonly Contact _contact;
        /// <summary>
        /// The arguments every campaign page is opened with: the contact and its type. With() adds
        /// the campaign to a copy of them.
        /// </summary>
        readonly Dictionary<string, object> _args;

        public CampaignsTests(AppFixture app)
        {
            _app = app;
            _host = new CrmHost(app);
            _contact = _host.NewContact(ContactType.Prospect, "Campy");
            _args = new Dictionary<string, object> { { "Contact", _contact }, { "ContactType", ContactType.Prospect } };
        }

        /// <summary>
        /// The copy keeps "Campaign" out of the shared _args. The values are not copied, so every
        /// page opened this way holds the same Contact object as _contact.
        /// </summary>
        Dictionary<string, object> With(Campaign campaign) => new Dictionary<string, object>(_args) { { "Campaign", campaign } };

        /// <summary>
        /// The arguments for a campaign not yet stored: its id is Consts.DefaultId and its name is
        /// empty. The tests drive such a page with AddCommand rather than SaveCommand.
        /// </summary>
        Dictionary<string, object> ForNew() => With(new Campaign { ContactId = _contact.ContactId, CampaignId = Consts.DefaultId, CampaignName = "" });

        /// <summary>
        /// UplineViewModel is set in the setUp callback, which Open runs before OnViewAppearing, so
        /// the view model already has it when it first loads.
        /// </summary>
        EditCampaignViewModel OpenEdit(Dictionary<string, object> args) =>
            _host.Open<EditCampaignViewModel>(args, vm => vm.UplineViewModel = new UplineViewModel());

        // the page's view model or its near-copy, which has no page of its own
        dynamic OpenEdit(Type type, Dictionary<string, object> args) => type == typeof(EditCampaignViewModel)
            ? OpenEdit(args)
            : (dynamic)_host.Open<CampaignEditViewModel>(args, vm => vm.UplineViewModel = new UplineViewModel());

        /// <summary>
        /// Stores a campaign straight through ICampaignService, bypassing every view model. The
        /// videos keep the order of the ids given, so NewCampaign(1, 2, 4) stores the order 1, 2,
        /// 4.
        /// </summary>
        Campaign NewCampaign(params int[] videoIds)
        {
            var campaign = new Campaign { ContactId = _contact.ContactId, CampaignName = "Stored", CampaignVideos = videoIds.Select(id => new CampaignVideo { VideoId = id }).ToList() };
            // Item1 of the service's result is the stored campaign. The tests rely on its
            // CampaignId and CampaignURL.
            return _host.Call(() => IOC.Get<ICampaignService>().AddCampaign(campaign)).Item1;
        }

        /// <summary>
        /// Reads back what the server holds, so the assertions check what was stored rather than
        /// what a view model still has in memory.
        /// </summary>
        List<Campaign> ServerCampaigns() => _host.Call(() => IOC.Get<ICampaignService>().GetCampaignsForContact(_contact.ContactId));

        [Fact]
        public void CreateFromAContactsDetailsStoresTheTickedVideos()
        {
            var details = _host.Open<ContactDetailsViewModel>(_args);
            // The command only records a navigation in _host.To and _host.Args. The next line
            // opens the edit page with those same arguments, as the page itself would.
            _host.Run(() => details.AddCampaignCommand.Execute(null));
            var edit = OpenEdit(_host.Args);
            Assert.Equal("New Campaign", edit.Title);

            // The name is checked first and reported through ResultsHandler. The missing-video
            // check is reached only once a name is set, and it shows as a dialog instead.
            _host.Run(() => edit.AddCommand.Execute(null));
            Assert.Equal("Campaign Name is required", _host.Results.Single());
            edit.Name.Value = "Spring videos";
            _host.Run(() => edit.AddCommand.Execute(null));
            Assert.Equal("At least one video must be selected", _host.Dialog);
            // Closes the alert, so it is no longer the open dialog when the next add runs.
            _host.Answer("Ok");

            // One video is ticked from the top group and another from the favourites group, so the
            // campaign stores videos taken from both groups.
            var top = edit.TopVideosGroup.SelectMany(g => g).First();
            var favorite = edit.FavoritesVideosGroup.SelectMany(g => g).First(v => v != top);
            top.IsSelected = favorite.IsSelected = true;
            _host.Run(() => edit.AddCommand.Execute(null));

            Assert.Equal(typeof(CampaignDetailsViewModel), _host.To);
            // The recorded navigation arguments are passed on without their "RemoveSource" entry.
            var shown = _host.Open<CampaignDetailsViewModel>(_host.Args.Where(a => a.Key != "RemoveSource").ToDictionary(a => a.Key, a => a.Value));
            Assert.Equal("Spring videos", shown.Name.Value);
            // Both title lists are sorted first, so only which videos were stored is checked, not
            // their order.
            Assert.Equal(new[] { top.Title, favorite.Title }.OrderBy(t => t), shown.Videos.Select(v => v.Title).OrderBy(t => t));
            var stored = ServerCampaigns().Single();
            // The URL holds "/c/" followed by the server's id, which ties the campaign shown to
            // the one actually stored.
            Assert.Contains("/c/" + stored.CampaignId, shown.Campaign.CampaignURL);
        }

        [Fact]
        public void ANewOrderSavedIsTheOrderOnTheNextVisit()
        {
            var campaign = NewCampaign(1, 2, 4);
            var details = _host.Open<CampaignDetailsViewModel>(With(campaign));
            Assert.Equal(new[] { 1, 2, 4 }, details.Videos.Select(v => v.VideoId));

            // The list is put into its editing state before the reorder, as on the page.
            details.EditListVideoCommand.Execute(null);
            // Moves the item at index 2 to index 0: [1, 2, 4] becomes [4, 1, 2], which is the
            // order expected after reopening.
            details.Videos.ChangeOrdinal(2, 0);
            _host.Run(() => details.UpdateCommand.Execute(null));
            Assert.Contains("Campaign data saved.", _host.Shown);

            // The campaign is read fresh from the server, so the order checked comes from storage
            // and not from the object edited above.
            var again = _host.Open<CampaignDetailsViewModel>(With(ServerCampaigns().Single()));
            Assert.Equal(new[] { 4, 1, 2 }, again.Videos.Select(v => v.VideoId));
        }

        [Fact]
        public void SendBySmsAndEmailShowsTheFirstNameAndTheUrl()
        {
            var campaign = NewCampaign(1);
            var details = _host.Open<CampaignDetailsViewModel>(With(campaign));
            _host.Run(() => details.SendTxtMsgCommand.Execute(null));
            _host.Run(() => details.SendEmailCommand.Execute(null));

            var shown = _host.Shown;
            // The SMS goes to the stored phone with its dashes removed. The e-mail carries a
            // subject line, then the same greeting and the URL.
            Assert.Contains(shown, s => s.StartsWith("[SMS to 2055550177] Hi Campy,") && s.Contains(campaign.CampaignURL));
            Assert.Contains(shown, s => s.StartsWith("[E-mail to campy@example.com] New videos for you") && s.Contains("Hi Campy,") && s.Contains(campaign.CampaignURL));

            // with no phone stored, the message goes with no number, for the user to pick one
            _host.Clear();
            // Every sender below holds this same Contact object through its arguments, so clearing
            // the phone here affects all three.
            _contact.Phone = null;
            foreach (var sender in new[] { details, OpenEdit(typeof(EditCampaignViewModel), With(campaign)), OpenEdit(typeof(CampaignEditViewModel), With(campaign)) })
                _host.Run(() => sender.SendTxtMsgCommand.Execute(null));
            // One notice per sender: the details page and both edit view models.
            Assert.Equal(3, _host.Shown.Count(s => s.StartsWith("[SMS to ] Hi Campy,")));
        }

        [Fact]
        public void AnEditOfTheNameAndVideosIsStored()
        {
            var campaign = NewCampaign(1, 5);
            var edit = OpenEdit(With(campaign));
            // A stored campaign opens with the title "Edit", whereas a new one shows "New
            // Campaign".
            Assert.Equal("Edit", edit.Title);
            Assert.True(edit.TopVideosGroup.SelectMany(g => g).Single(v => v.VideoId == 1).IsSelected);

            edit.Name.Value = "Renamed";
            // Video 2 is ticked in addition to the stored videos 1 and 5.
            edit.TopVideosGroup.SelectMany(g => g).First(v => v.VideoId == 2).IsSelected = true;
            _host.Run(() => edit.SaveCommand.Execute(null));

            Assert.Equal(typeof(CampaignDetailsViewModel), _host.To);
            var stored = ServerCampaigns().Single();
            Assert.Equal("Renamed", stored.CampaignName);
            // The ids are sorted before the comparison, because only the set of videos after the
            // edit is checked.
            Assert.Equal(new[] { 1, 2, 5 }, stored.CampaignVideos.Select(v => v.VideoId).OrderBy(i => i));
        }

        [Fact]
        public void DeleteConfirmedRemovesTheCampaignFromTheContactsDetails()
        {
            var campaign = NewCampaign(1);
            var contact = _host.Open<ContactDetailsViewModel>(_args);
            // True because the campaign was stored before the contact's details were opened.
            Assert.True(contact.CampaignsAvailable);
            var details = _host.Open<CampaignDetailsViewModel>(With(campaign));
            _host.Run(() => details.DeleteCommand.Execute(null));
            // Deleting asks for confirmation; only after "Yes" does the page navigate back.
            _host.Answer("Yes");
            Assert.True(_host.Back);

            // The contact's page does not refresh itself; appearing again reloads it, as happens
            // when the user returns to it.
            _host.Run(() => contact.OnViewAppearing());
            Assert.Empty(contact.Campaigns);
            Assert.False(contact.CampaignsAvailable);
        }

        [Fact]
        public void FavouritesSavedAreTheFavoritesOfTheNextCampaign()
        {
            var offMain = false;
            // The handler is attached in setUp, before OnViewAppearing starts the load. It
            // therefore sees every change the load raises, and |= keeps the flag true once any
            // change arrives off the main thread.
            var favorites = _host.Open<FavoritesVideoViewModel>(new Dictionary<string, object> { { "ContactType", ContactType.Prospect } },
                vm => vm.PropertyChanged += (s, e) => offMain |= !MainThread.IsMainThread);
            // The load finishes asynchronously. WaitFor polls until groups exist and the page is
            // no longer busy.
            _host.WaitFor(() => favorites.FavoritesVideosGroup.Count > 0 && !favorites.IsBusy);
            Assert.False(offMain);
            var videos = favorites.FavoritesVideosGroup.SelectMany(g => g).ToList();
            videos.ForEach(v => v.IsSelected = false);
            _host.Run(() => favorites.SaveCommand.Execute(null));
            // This page's message ends with a period, unlike the campaign page's message.
            Assert.Equal("At least one video must be selected.", _host.Dialog);
            _host.Answer("Ok");

            // Only videos 2 and 4 are ticked, so those are the favourites that get saved.
            videos.Where(v => v.VideoId == 2 || v.VideoId == 4).ToList().ForEach(v => v.IsSelected = true);
            _host.Run(() => favorites.SaveCommand.Execute(null));
            Assert.True(_host.Back);

            var edit = OpenEdit(ForNew());
            // A new campaign's favourites group now holds exactly the videos saved above.
            Assert.Equal(new[] { 2, 4 }, edit.FavoritesVideosGroup.SelectMany(g => g).Select(v => v.VideoId).OrderBy(i => i));
        }

        [Theory]
        [InlineData(typeof(EditCampaignViewModel))]
        [InlineData(typeof(CampaignEditViewModel))]
        public void AnAddOrSaveTheServerRefusesSaysWhyAndEndsTheBusyState(Type type)
        {
            var stored = NewCampaign(1);
            // The same test runs against both edit view models. One is opened as a new campaign
            // and one on a stored campaign.
            var add = OpenEdit(type, ForNew());
            var save = OpenEdit(type, With(stored));
            add.Name.Value = "Refused";
            add.IncludeSavingGuidebook = true;
            // The contact is deleted on the server before either command runs. The expected
            // messages show the add refused for the contact and the save refused for the campaign.
            _host.Call(() => IOC.Get<IContactService>().DeleteContact(_contact.ContactId));

            _host.Run(() => add.AddCommand.Execute(null));
            _host.Run(() => save.SaveCommand.Execute(null));
            Assert.Contains($"Cannot add this campaign: No contact was found with the id {_contact.ContactId}.", _host.Shown);
            Assert.Contains($"Cannot save this campaign: No campaign was found with the id {stored.CampaignId}.", _host.Shown);
            // Both view models must leave the busy state even though their call failed.
            Assert.False(add.IsBusy);
            Assert.False(save.IsBusy);
        }

        [Fact]
        public void WithTheServerStoppedTheVideosSayConnectionErrorAndAddAsksForAVideo()
        {
            FavoritesVideoViewModel favorites;
            dynamic[] edits;
            // The finally block restarts the server even if opening a page throws, so later tests
            // in the collection find it running.
            try
            {
                _app.StopServer();
                favorites = _host.Open<FavoritesVideoViewModel>(new Dictionary<string, object> { { "ContactType", ContactType.Prospect } });
                edits = new[] { OpenEdit(typeof(EditCampaignViewModel), ForNew()), OpenEdit(typeof(CampaignEditViewModel), ForNew()) };
            }
            finally
            {
                _app.RestartServer();
            }
            // Three pages were opened, so three connection messages are expected, one for each
            // failed load.
            Assert.Equal(3, _host.Results.Count(r => r == "Check your internet connection and try again."));
            Assert.False(favorites.IsBusy);

            foreach (var edit in edits)
            {
                edit.Name.Value = "Offline";
                // With no videos loaded nothing can be ticked, so the add stops at the video
                // check.
                _host.Run(() => edit.AddCommand.Execute(null));
                Assert.Equal("At least one video must be selected", _host.Dialog);
                _host.Answer("Ok");
            }
        }

        [Fact]
        public void ACampaignAlertOpensThatCampaignsDetails()
        {
            var campaign = NewCampaign(1);
            _host.ServerContacts(ContactType.Prospect);
            var alerts = _host.Open<AlertsViewModel>(new Dictionary<string, object>());
            // The alert carries only ids and a type. The next lines check that the navigation
            // arguments hold the matching Campaign and Contact objects.
            _host.Run(() => alerts.GoToCampaignDetail(new Alert { Type = AlertType.Campaign, ContactId = _contact.ContactId, CampaignId = campaign.CampaignId, ContactType = ContactType.Prospect }));

            Assert.Equal(typeof(CampaignDetailsViewModel), _host.To);
            Assert.Equal(campaign.CampaignId, ((Campaign)_host.Args["Campaign"]).CampaignId);
            Assert.Equal(_contact.ContactId, ((Contact)_host.Args["Contact"]).ContactId);
        }

        [Fact]
        public void GroupsKeepTheVideosByGroupAndOnlyExpandedGroupsShowThem()
        {
            var videos = new List<CampaignVideo>
            {
                new CampaignVideo { VideoId = 1, GroupId = 7, GroupName = "Start" },
                new CampaignVideo { VideoId = 2, GroupId = 9, GroupName = "Money" },
                new CampaignVideo { VideoId = 3, GroupId = 7, GroupName = "Start" },
            };
            // Groups come out in the order of their first video: group 7 ("Start"), then group 9
            // ("Money"). Each group's videos keep their input order, so group 7 holds ids 1 and 3.
            var master = Utils.GetGroups(videos, true);
            Assert.Equal(new[] { "Start", "Money" }, master.Select(g => g.Title));
            Assert.Equal(new[] { 1, 3 }, master[0].Select(v => v.VideoId));
            // The groups hold the original CampaignVideo objects, not copies.
            Assert.Same(videos[2], master[0][1]);
            // When the flag is false, every group is built without its videos.
            Assert.All(Utils.GetGroups(videos, false), g => Assert.Empty(g));

            master[1].Expanded = true;
            // All groups come back, in the order 7, 9. Only the expanded group 9 holds its video,
            // and the collapsed group 7 is empty.
            var shown = Utils.GetExpandedGroups(master);
            Assert.Equal(new[] { 7, 9 }, shown.Select(g => g.GroupId));
            Assert.Empty(shown[0]);
            Assert.Same(videos[1], shown[1].Single());
            // The Expanded flag carries over to the returned group.
            Assert.True(shown[1].Expanded);
        }
    }
}
