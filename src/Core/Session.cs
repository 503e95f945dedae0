/*
 * The logged-in session: the bearer token and its expiry, the customer and the shopping cart. The
 * token, expiry and customer are saved in Settings, so a restart of the app resumes the session.
 * Logout clears the token and its expiry; the customer stays until the next login replaces it.
 */
using System;
using Newtonsoft.Json;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class Session
    {
        static Session _instance;

        public static Session Instance => _instance ?? (_instance = Load());

        string _loggedUserToken;
        DateTime _expirationToken;
        User _user;

        public string LoggedUserToken
        {
            get => _loggedUserToken;
            set { _loggedUserToken = value; Save(); }
        }

        public DateTime ExpirationToken
        {
            get => _expirationToken;
            set { _expirationToken = value; Save(); }
        }

        public User User
        {
            get => _user;
            set { _user = value; Save(); }
        }

        [JsonIgnore]
        public Cart Cart { get; } = new Cart();

        public void Logout()
        {
            _loggedUserToken = null;
            _expirationToken = DateTime.MinValue;
            Save();
        }

        static Session Load()
        {
            var json = Settings.SessionJson;
            var session = new Session();
            if (!string.IsNullOrEmpty(json))
            {
                var saved = JsonConvert.DeserializeObject<SavedSession>(json);
                session._loggedUserToken = saved.Token;
                session._expirationToken = saved.Expiration;
                session._user = saved.User;
            }
            return session;
        }

        void Save()
        {
            Settings.SessionJson = JsonConvert.SerializeObject(new SavedSession { Token = _loggedUserToken, Expiration = _expirationToken, User = _user });
        }

        class SavedSession
        {
            public string Token { get; set; }
            public DateTime Expiration { get; set; }
            public User User { get; set; }
        }
    }
}
