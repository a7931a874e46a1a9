// Stand-in for the FenleRen backend (events data, api/public_event/... and api/private_event/...): the public events
// (anyone may create one, CreateEvent's "public" choice) and the private events (a host, guest preferences, invited
// friends), as the app sent them. Other areas read these records under store.Gate.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace FenleRen.Server
{
    public partial class Store
    {
        public readonly Dictionary<Guid, PublicEventRecord> PublicEvents = new Dictionary<Guid, PublicEventRecord>();
        // PrivateEvents (Dictionary<Guid, PrivateEventRecord>) is declared in Store.cs.

        public PublicEventRecord FindPublicEvent(Guid id)
        {
            lock (Gate) return PublicEvents.TryGetValue(id, out var e) ? e : null;
        }

        public PrivateEventRecord FindPrivateEvent(Guid id)
        {
            lock (Gate) return PrivateEvents.TryGetValue(id, out var e) ? e : null;
        }

        // The private events whose host invited this user as a co-host friend (private_event_ownerfriends).
        public List<PrivateEventRecord> PrivateEventsInvitedTo(Guid userId)
        {
            lock (Gate) return PrivateEvents.Values.Where(e => e.InvitedFriends.Contains(userId)).OrderBy(e => e.When).ToList();
        }

        // The app's dates: "MM/dd/yyyy hh:mm:ss tt" (also as sent in a path: "MM-dd-yyyy_hh:mm:ss_tt"), or ISO.
        public static DateTime? ParseAppDate(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var s = text.Trim().Replace('_', ' ');
            if (s.Length >= 10 && s[2] == '-' && s[5] == '-') s = s.Substring(0, 10).Replace('-', '/') + s.Substring(10);
            string[] formats = { "MM/dd/yyyy hh:mm:ss tt", "M/d/yyyy h:mm:ss tt", "MM/dd/yyyy HH:mm:ss", "MM/dd/yyyy", "M/d/yyyy", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd" };
            if (DateTime.TryParseExact(s, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out d)) return d;
            return null;
        }

        // The event's moment from its day ("MM/dd/yyyy hh:mm:ss tt") and, when the day holds no time, its time.
        public static DateTime EventMoment(string day, string time)
        {
            var d = ParseAppDate(day) ?? DateTime.MinValue;
            if (d.TimeOfDay == TimeSpan.Zero && !string.IsNullOrWhiteSpace(time) &&
                DateTime.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out var t))
                d = d.Date + t.TimeOfDay;
            return d;
        }
    }

    public class PublicEventRecord
    {
        public Guid id;
        public Guid creatorid;
        public string public_event_Name, public_event_Type, public_event_StreetAddress, public_event_City, public_event_State,
            public_event_Time, public_event_Day, public_event_Description, public_event_picURL, PublicPrivate;
        public int public_event_startprice;
        public DateTime When;        // day + time of the event
        public DateTime Created = DateTime.UtcNow;

        public PublicEventJson ToJson() => new PublicEventJson
        {
            id = id, public_event_Name = public_event_Name, public_event_Type = public_event_Type,
            public_event_StreetAddress = public_event_StreetAddress, public_event_City = public_event_City,
            public_event_State = public_event_State, public_event_Time = public_event_Time, public_event_Day = public_event_Day,
            public_event_Description = public_event_Description, public_event_picURL = public_event_picURL,
            public_event_startprice = public_event_startprice, PublicPrivate = PublicPrivate,
        };
    }

    public partial class PrivateEventRecord
    {
        public Guid OwnerFriendGroupId;
        public string private_event_Name, private_event_Type, private_event_StreetAddress, private_event_City, private_event_State,
            private_event_Time, private_event_Day, private_event_Description, private_event_picURL, PublicPrivate;
        public int private_event_startprice, private_event_agemin, private_event_agemax, private_event_sizemin, private_event_sizemax,
            private_event_groupallowed;
        public List<string> Genders = new List<string>();           // guest genders accepted; empty = any
        public List<Guid> InvitedFriends = new List<Guid>();        // the host's co-host friends (private_event_ownerfriends)
        public DateTime When;
        public DateTime Created = DateTime.UtcNow;

        public string GenderJson => JsonSerializer.Serialize(Genders);
        public string OwnerFriendsText => string.Join(",", InvitedFriends);

        // Whether a user of this age and gender fits the host's guest preferences.
        public bool Accepts(int age, string gender) =>
            (private_event_agemin <= 0 || age >= private_event_agemin) &&
            (private_event_agemax <= 0 || age <= private_event_agemax) &&
            (Genders.Count == 0 || Genders.Any(g => string.Equals(g, gender?.Trim(), StringComparison.OrdinalIgnoreCase)));

        // Fills the record from what the app sent (create and edit): details, preferences and friends.
        public void Apply(PrivateEventJson j)
        {
            OwnerFriendGroupId = j.OwnerFriendGroupId;
            private_event_Name = j.private_event_Name; private_event_Type = j.private_event_Type;
            private_event_StreetAddress = j.private_event_StreetAddress; private_event_City = j.private_event_City;
            private_event_State = j.private_event_State; private_event_Time = j.private_event_Time; private_event_Day = j.private_event_Day;
            private_event_Description = j.private_event_Description; private_event_picURL = j.private_event_picURL;
            PublicPrivate = j.PublicPrivate ?? "Private";
            private_event_startprice = j.private_event_startprice;
            private_event_agemin = j.private_event_agemin; private_event_agemax = j.private_event_agemax;
            private_event_sizemin = j.private_event_sizemin; private_event_sizemax = j.private_event_sizemax;
            private_event_groupallowed = j.private_event_groupallowed;
            Genders = ParseGenders(j.private_event_gender);
            InvitedFriends = ParseFriends(j.private_event_ownerfriends);
            When = Store.EventMoment(private_event_Day, private_event_Time);
        }

        public static List<string> ParseGenders(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return new List<string>();
            try { return JsonSerializer.Deserialize<List<string>>(text).Where(g => !string.IsNullOrWhiteSpace(g)).ToList(); }
            catch (JsonException) { return text.Split(',').Select(g => g.Trim()).Where(g => g.Length > 0).ToList(); }
        }

        public static List<Guid> ParseFriends(string text) =>
            (text ?? "").Split(new[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => Guid.TryParse(s.Trim('"', '[', ']'), out var g) ? g : Guid.Empty).Where(g => g != Guid.Empty).Distinct().ToList();

        public PrivateEventJson ToJson() => new PrivateEventJson
        {
            id = id, ownerid = ownerid, OwnerFriendGroupId = OwnerFriendGroupId,
            private_event_Name = private_event_Name, private_event_Type = private_event_Type,
            private_event_StreetAddress = private_event_StreetAddress, private_event_City = private_event_City,
            private_event_State = private_event_State, private_event_Time = private_event_Time, private_event_Day = private_event_Day,
            private_event_Description = private_event_Description, private_event_picURL = private_event_picURL,
            private_event_gender = GenderJson, private_event_ownerfriends = OwnerFriendsText,
            private_event_startprice = private_event_startprice, private_event_agemin = private_event_agemin,
            private_event_agemax = private_event_agemax, private_event_sizemin = private_event_sizemin,
            private_event_sizemax = private_event_sizemax, private_event_groupallowed = private_event_groupallowed,
            PublicPrivate = PublicPrivate,
        };
    }

    // JSON shapes of the app's Public_Event / Private_Event (src/Models/Event.cs).
    public class PublicEventJson
    {
        public Guid id { get; set; }
        public string public_event_Name { get; set; }
        public string public_event_Type { get; set; }
        public string public_event_StreetAddress { get; set; }
        public string public_event_City { get; set; }
        public string public_event_State { get; set; }
        public string public_event_Time { get; set; }
        public string public_event_Day { get; set; }
        public string public_event_Description { get; set; }
        public string public_event_picURL { get; set; }
        public int public_event_startprice { get; set; }
        public string PublicPrivate { get; set; }
    }

    public class PrivateEventJson
    {
        public Guid id { get; set; }
        public Guid ownerid { get; set; }
        public Guid OwnerFriendGroupId { get; set; }
        public string private_event_Name { get; set; }
        public string private_event_Type { get; set; }
        public string private_event_StreetAddress { get; set; }
        public string private_event_City { get; set; }
        public string private_event_State { get; set; }
        public string private_event_Time { get; set; }
        public string private_event_Day { get; set; }
        public string private_event_Description { get; set; }
        public string private_event_picURL { get; set; }
        public string private_event_gender { get; set; }
        public string private_event_ownerfriends { get; set; }
        public int private_event_startprice { get; set; }
        public int private_event_agemin { get; set; }
        public int private_event_agemax { get; set; }
        public int private_event_sizemin { get; set; }
        public int private_event_sizemax { get; set; }
        public int private_event_groupallowed { get; set; }
        public string PublicPrivate { get; set; }
    }
}
