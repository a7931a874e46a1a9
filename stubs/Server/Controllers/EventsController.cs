// Stand-in for the FenleRen backend (events, api/public_event/... and api/private_event/...): browsing public and
// private events by city, date, time of day, type and keywords in pages, event details, and creating events (public
// ones by anyone, private ones by their host with guest preferences and invited friends). Parameters come in the path
// as the app builds them ("a=1&b=2").
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    // What both event controllers share: the path parameters, the paging, the filters.
    public static class EventQuery
    {
        public const int PageSize = 10;

        public static Dictionary<string, string> Args(string args)
        {
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var part in (args ?? "").Split('&'))
            {
                var i = part.IndexOf('=');
                if (i > 0) d[part.Substring(0, i)] = Uri.UnescapeDataString(part.Substring(i + 1)).Trim();
            }
            return d;
        }

        public static string Get(this Dictionary<string, string> a, string key) => a.TryGetValue(key, out var v) ? v : "";
        public static Guid GetGuid(this Dictionary<string, string> a, string key) => Guid.TryParse(a.Get(key), out var g) ? g : Guid.Empty;

        public static bool Same(string a, string b) => string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);

        // An empty or "none" wanted value matches everything.
        public static bool Matches(string value, string wanted) =>
            string.IsNullOrWhiteSpace(wanted) || Same(wanted, "none") || Same(value, wanted);

        // The app's time-of-day buckets (Morning before noon, Afternoon 12-5 PM, Evening 5-8 PM, Night 8 PM on).
        public static bool InTimeOfDay(DateTime when, string bucket)
        {
            if (string.IsNullOrWhiteSpace(bucket) || Same(bucket, "none")) return true;
            var h = when.Hour;
            switch (bucket.Trim().ToLowerInvariant())
            {
                case "morning": return h < 12;
                case "afternoon": return h >= 12 && h < 17;
                case "evening": return h >= 17 && h < 20;
                case "night": return h >= 20;
                default: return true;
            }
        }

        // Every word of the keywords occurs in one of the texts.
        public static bool HasKeywords(string keywords, params string[] texts)
        {
            var words = (keywords ?? "").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return words.Length > 0 && words.All(w => texts.Any(t => t != null && t.Contains(w, StringComparison.OrdinalIgnoreCase)));
        }

        // Events from the date on, in date order; the page after event `after` (Guid.Empty = the first page).
        public static (List<T> page, int count) Page<T>(IEnumerable<T> events, Func<T, DateTime> when, Func<T, Guid> id, string date, Guid after)
        {
            var from = Store.ParseAppDate(date) ?? DateTime.Now;
            var all = events.Where(e => when(e) >= from).OrderBy(when).ThenBy(id).ToList();
            var start = after == Guid.Empty ? 0 : all.FindIndex(e => id(e) == after) + 1;
            return (all.Skip(start).Take(PageSize).ToList(), all.Count);
        }

        public static UserJson UserOf(Store store, Guid id)
        {
            var u = store.Users.TryGetValue(id, out var a) ? a : null;
            return u == null ? null : new UserJson { id = u.id, user_FirstName = u.user_FirstName, user_picURL = u.user_picURL };
        }
    }

    public class UserJson
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public string user_picURL { get; set; }
        public int Rating { get; set; }
    }

    public class EventItemJson
    {
        public Guid id { get; set; }
        public string name { get; set; }
        public string type { get; set; }
        public string address { get; set; }
        public string description { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string time { get; set; }
        public string date { get; set; }
        public string picURL { get; set; }
        public int price { get; set; }
        public string PublicPrivate { get; set; }
        public List<UserJson> eventfriends { get; set; } = new List<UserJson>();
    }

    public class PrivateEventItemJson : EventItemJson
    {
        public int groupAllowed { get; set; }
    }

    public class EventPageJson
    {
        public List<object> selectedevent2 { get; set; }   // items serialised as their own type
        public int itemcount { get; set; }
    }

    public class FriendInfoJson
    {
        public Guid friendid { get; set; }
        public string friendname { get; set; }
        public string friendpic { get; set; }
    }

    public class InterestedJson
    {
        public Guid id { get; set; }
        public string user_FirstName { get; set; }
        public int user_age { get; set; }
        public string user_gender { get; set; }
        public string user_picURL { get; set; }
    }

    [Route("api/public_event")]
    public class PublicEventsController : Controller
    {
        readonly Store store;

        public PublicEventsController(Store store)
        {
            this.store = store;
        }

        [AllowAnonymous, HttpGet("GetPublicEventsChuncks/{**args}")]
        public IActionResult Chunks(string args) => Browse(EventQuery.Args(args), filter: false, keywords: null);

        [AllowAnonymous, HttpGet("GetPublicEventsChuncksFilter/{**args}")]
        public IActionResult ChunksFilter(string args) => Browse(EventQuery.Args(args), filter: true, keywords: null);

        [AllowAnonymous, HttpGet("GetKeywordsPublicEvents/{**args}")]
        public IActionResult Keywords(string args)
        {
            var a = EventQuery.Args(args);
            return Browse(a, filter: false, keywords: a.Get("keywords"));
        }

        IActionResult Browse(Dictionary<string, string> a, bool filter, string keywords)
        {
            string city = a.Get("City"), state = a.Get("State");
            lock (store.Gate)
            {
                var found = store.PublicEvents.Values.Where(e =>
                    (city == "" || EventQuery.Same(e.public_event_City, city)) &&
                    (state == "" || EventQuery.Same(e.public_event_State, state)) &&
                    (!filter || (EventQuery.Matches(e.public_event_Type, a.Get("type")) && EventQuery.InTimeOfDay(e.When, a.Get("time")))) &&
                    (keywords == null || EventQuery.HasKeywords(keywords, e.public_event_Name, e.public_event_Type, e.public_event_Description)));
                var (page, count) = EventQuery.Page(found, e => e.When, e => e.id, a.Get("Date"), a.GetGuid("id"));
                return Ok(new EventPageJson
                {
                    itemcount = count,
                    selectedevent2 = page.Select(e => (object)new EventItemJson
                    {
                        id = e.id, name = e.public_event_Name, type = e.public_event_Type, address = e.public_event_StreetAddress,
                        description = e.public_event_Description, city = e.public_event_City, state = e.public_event_State,
                        time = e.public_event_Time, date = e.public_event_Day, picURL = e.public_event_picURL,
                        price = e.public_event_startprice, PublicPrivate = e.PublicPrivate ?? "Public",
                    }).ToList(),
                });
            }
        }

        // The same day in the same city, and the same name or the same street address.
        [HttpPost("CheckSimilarPublicEvent")]
        public IActionResult CheckSimilar([FromBody] PublicEventJson body)
        {
            if (body == null) return BadRequest();
            var day = Store.EventMoment(body.public_event_Day, body.public_event_Time).Date;
            lock (store.Gate)
            {
                var similar = store.PublicEvents.Values.FirstOrDefault(e => e.When.Date == day &&
                    EventQuery.Same(e.public_event_City, body.public_event_City) && EventQuery.Same(e.public_event_State, body.public_event_State) &&
                    (EventQuery.Same(e.public_event_Name, body.public_event_Name) || EventQuery.Same(e.public_event_StreetAddress, body.public_event_StreetAddress)));
                return similar == null ? NoContent() : Ok(similar.ToJson());
            }
        }

        [HttpPost("CreatePublicEvent")]
        public IActionResult Create([FromBody] PublicEventJson body)
        {
            if (body == null || string.IsNullOrWhiteSpace(body.public_event_Name) || string.IsNullOrWhiteSpace(body.public_event_City) ||
                Store.ParseAppDate(body.public_event_Day) == null)
                return BadRequest("The event needs a name, a city and a date");
            var e = new PublicEventRecord
            {
                id = body.id == Guid.Empty ? Guid.NewGuid() : body.id, creatorid = User.UserId(),
                public_event_Name = body.public_event_Name.Trim(), public_event_Type = body.public_event_Type,
                public_event_StreetAddress = body.public_event_StreetAddress, public_event_City = body.public_event_City.Trim(),
                public_event_State = body.public_event_State?.Trim(), public_event_Time = body.public_event_Time,
                public_event_Day = body.public_event_Day, public_event_Description = body.public_event_Description,
                public_event_picURL = body.public_event_picURL, public_event_startprice = body.public_event_startprice,
                PublicPrivate = "Public",
            };
            e.When = Store.EventMoment(e.public_event_Day, e.public_event_Time);
            lock (store.Gate)
            {
                if (store.PublicEvents.ContainsKey(e.id) || store.PrivateEvents.ContainsKey(e.id)) return Conflict("This event already exists");
                store.PublicEvents[e.id] = e;
            }
            return Ok(new { event_id = e.id });
        }

        [AllowAnonymous, HttpGet("GetPublicEventDetail/{**args}")]
        public IActionResult Detail(string args)
        {
            var a = EventQuery.Args(args);
            var me = User.Identity.IsAuthenticated ? User.UserId() : Guid.Empty;   // a logged-out viewer has no friends here
            lock (store.Gate)
            {
                if (!store.PublicEvents.TryGetValue(a.GetGuid("eventId"), out var e)) return NotFound();
                var interested = store.InterestedUsers(e.id).Where(id => id != me && !store.EitherBlocked(me, id)).ToList();
                return Ok(new
                {
                    selectedevent = e.ToJson(),
                    FriendInfo = interested.Where(id => store.AreFriends(me, id)).Select(id => EventQuery.UserOf(store, id)).Where(u => u != null)
                        .Select(u => new FriendInfoJson { friendid = u.id, friendname = u.user_FirstName, friendpic = u.user_picURL }).ToList(),
                    listInterested = Interested(interested),
                    itemcount = interested.Count,
                });
            }
        }

        List<InterestedJson> Interested(IEnumerable<Guid> ids) =>
            ids.Select(id => store.Users.TryGetValue(id, out var u) ? u : null).Where(u => u != null).Take(EventQuery.PageSize)
                .Select(u => new InterestedJson { id = u.id, user_FirstName = u.user_FirstName, user_age = u.user_age, user_gender = u.user_gender, user_picURL = u.user_picURL })
                .ToList();
    }

    [Route("api/private_event")]
    public class PrivateEventsController : Controller
    {
        readonly Store store;

        public PrivateEventsController(Store store)
        {
            this.store = store;
        }

        [HttpGet("GetAllPrivateEvents/{**args}")]
        public IActionResult All(string args) => Browse(EventQuery.Args(args), filter: false, keywords: null);

        [HttpGet("GetAllPrivateEventsFilter/{**args}")]
        public IActionResult AllFilter(string args) => Browse(EventQuery.Args(args), filter: true, keywords: null);

        [HttpGet("GetKeywordsPrivateEvents/{**args}")]
        public IActionResult Keywords(string args)
        {
            var a = EventQuery.Args(args);
            return Browse(a, filter: false, keywords: a.Get("keywords"));
        }

        // The private events the caller may join: not their own nor one they co-host, no block with the host, and
        // their age and gender (as sent, else their profile's) within the host's guest preferences.
        IActionResult Browse(Dictionary<string, string> a, bool filter, string keywords)
        {
            var me = User.UserId();
            string city = a.Get("City"), state = a.Get("State");
            lock (store.Gate)
            {
                var account = store.Users.TryGetValue(me, out var u) ? u : null;
                var age = int.TryParse(a.Get("Age"), out var ag) ? ag : account?.user_age ?? 0;
                var gender = a.Get("Gender") != "" ? a.Get("Gender").Replace('_', ' ') : account?.user_gender;   // the app sends spaces as "_"
                var found = store.PrivateEvents.Values.Where(e =>
                    e.ownerid != me && !e.InvitedFriends.Contains(me) && !store.EitherBlocked(me, e.ownerid) &&
                    e.Accepts(age, gender) &&
                    (city == "" || EventQuery.Same(e.private_event_City, city)) &&
                    (state == "" || EventQuery.Same(e.private_event_State, state)) &&
                    (!filter || (EventQuery.Matches(e.private_event_Type, a.Get("type")) && EventQuery.InTimeOfDay(e.When, a.Get("time")))) &&
                    (keywords == null || EventQuery.HasKeywords(keywords, e.private_event_Name, e.private_event_Type, e.private_event_Description)));
                var (page, count) = EventQuery.Page(found, e => e.When, e => e.id, a.Get("Date"), a.GetGuid("id"));
                return Ok(new EventPageJson
                {
                    itemcount = count,
                    selectedevent2 = page.Select(e => (object)new PrivateEventItemJson
                    {
                        id = e.id, name = e.private_event_Name, type = e.private_event_Type, address = e.private_event_StreetAddress,
                        description = e.private_event_Description, city = e.private_event_City, state = e.private_event_State,
                        time = e.private_event_Time, date = e.private_event_Day, picURL = e.private_event_picURL,
                        price = e.private_event_startprice, PublicPrivate = e.PublicPrivate ?? "Private",
                        groupAllowed = e.private_event_groupallowed,
                        eventfriends = new[] { e.ownerid }.Concat(e.InvitedFriends).Select(id => EventQuery.UserOf(store, id)).Where(x => x != null).ToList(),
                    }).ToList(),
                });
            }
        }

        [HttpGet("GetPrivateEventDetail/{**args}")]
        public IActionResult Detail(string args)
        {
            var a = EventQuery.Args(args);
            var me = User.UserId();
            lock (store.Gate)
            {
                if (!store.PrivateEvents.TryGetValue(a.GetGuid("eventId"), out var e)) return NotFound();
                if (me != e.ownerid && store.EitherBlocked(me, e.ownerid)) return NotFound();
                var interested = store.InterestedUsers(e.id).Where(id => id != me && !store.EitherBlocked(me, id)).ToList();
                return Ok(new
                {
                    ownerInfo = EventQuery.UserOf(store, e.ownerid) ?? new UserJson { id = e.ownerid },
                    friendInfo = e.InvitedFriends.Select(id => EventQuery.UserOf(store, id)).Where(x => x != null)
                        .Select(x => new FriendInfoJson { friendid = x.id, friendname = x.user_FirstName, friendpic = x.user_picURL }).ToList(),
                    listInterested = interested.Select(id => store.Users.TryGetValue(id, out var u) ? u : null).Where(u => u != null).Take(EventQuery.PageSize)
                        .Select(u => new InterestedJson { id = u.id, user_FirstName = u.user_FirstName, user_age = u.user_age, user_gender = u.user_gender, user_picURL = u.user_picURL })
                        .ToList(),
                    selectedevent = e.ToJson(),
                    itemcount = interested.Count,
                });
            }
        }

        [HttpPost("CreatePrivateEvent")]
        public IActionResult Create([FromBody] PrivateEventJson body)
        {
            var me = User.UserId();
            if (body == null || string.IsNullOrWhiteSpace(body.private_event_Name) || string.IsNullOrWhiteSpace(body.private_event_City) ||
                Store.ParseAppDate(body.private_event_Day) == null)
                return BadRequest("The event needs a name, a city and a date");
            if (body.ownerid != Guid.Empty && body.ownerid != me) return Forbid();
            if (body.private_event_agemax < body.private_event_agemin || body.private_event_sizemax < body.private_event_sizemin)
                return BadRequest("Max age and size must not be below min age and size");
            var e = new PrivateEventRecord { id = body.id == Guid.Empty ? Guid.NewGuid() : body.id, ownerid = me };
            e.Apply(body);
            e.PublicPrivate = "Private";
            lock (store.Gate)
            {
                if (!store.Users.ContainsKey(me)) return NotFound();
                if (store.PublicEvents.ContainsKey(e.id) || store.PrivateEvents.ContainsKey(e.id)) return Conflict("This event already exists");
                // only the host's friends can be invited as co-hosts
                e.InvitedFriends = e.InvitedFriends.Where(f => f != me && store.AreFriends(me, f)).ToList();
                if (e.InvitedFriends.Count == 0) e.OwnerFriendGroupId = Guid.Empty;
                else if (e.OwnerFriendGroupId == Guid.Empty) e.OwnerFriendGroupId = Guid.NewGuid();
                store.PrivateEvents[e.id] = e;
            }
            return Ok(e.ToJson());
        }
    }
}
