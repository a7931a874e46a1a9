// Stand-in for the FenleRen backend (accounts, api/user/...): sign up, unique-id check, login with a Bearer token,
// profile status, test-user flag, profile deletion, the profile reads and updates (contact, tastes, password,
// security questions) and the forgot-password reset. Parameters come in the path as the app builds them ("a=1&b=2").
using System;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace FenleRen.Server.Controllers
{
    [Route("api/user")]
    public class AccountsController : Controller
    {
        readonly Store store;

        public AccountsController(Store store)
        {
            this.store = store;
        }

        public class RegisterBody
        {
            public Guid id { get; set; }
            public string user_FirstName { get; set; }
            public string user_UniqueId { get; set; }
            public string email { get; set; }
            public string password { get; set; }
            public string role { get; set; }
            public int user_age { get; set; }
            public string user_gender { get; set; }
            public string user_City { get; set; }
            public string user_zipcode { get; set; }
            public string user_State { get; set; }
            public string user_Description { get; set; }
            public string UserPrefMovies { get; set; }
            public string UserPrefTV { get; set; }
            public string UserPrefBooks { get; set; }
            public string UserPrefMusic { get; set; }
            public string UserPrefSports { get; set; }
            public string UserPrefWork { get; set; }
            public string UserPrefHobbies { get; set; }
            public string UserPrefActivities { get; set; }
            public string UserPrefComm { get; set; }
            public string UserPrefFamily { get; set; }
            public string UserPrefConversation { get; set; }
            public string UserPrefPolitic { get; set; }
            public string UserPrefReligion { get; set; }
            public string user_picURL { get; set; }
            public string SecQ1 { get; set; }
            public string AnswSecQ1 { get; set; }
            public string SecQ2 { get; set; }
            public string AnswSecQ2 { get; set; }
            public int AgreedTerms { get; set; }
            public string ProfileCreationDate { get; set; }
        }

        public class LoginBody
        {
            public string user_UniqueId { get; set; }
            public string password { get; set; }
        }

        public class ContactBody
        {
            public Guid id { get; set; }
            public string user_FirstName { get; set; }
            public string user_UniqueId { get; set; }
            public string email { get; set; }
            public int user_age { get; set; }
            public string user_gender { get; set; }
            public string user_City { get; set; }
            public string user_State { get; set; }
            public string user_picURL { get; set; }
            public string user_Description { get; set; }
        }

        public class PrefBody
        {
            public string UserPrefMovies { get; set; }
            public string UserPrefTV { get; set; }
            public string UserPrefBooks { get; set; }
            public string UserPrefMusic { get; set; }
            public string UserPrefSports { get; set; }
            public string UserPrefWork { get; set; }
            public string UserPrefHobbies { get; set; }
            public string UserPrefActivities { get; set; }
            public string UserPrefComm { get; set; }
            public string UserPrefFamily { get; set; }
            public string UserPrefConversation { get; set; }
        }

        public class PasswordBody
        {
            public string oldpassword { get; set; }
            public string newpassword { get; set; }
        }

        public class SecQBody
        {
            public string SecQ1 { get; set; }
            public string AnswSecQ1 { get; set; }
            public string SecQ2 { get; set; }
            public string AnswSecQ2 { get; set; }
        }

        public class ResetBody
        {
            public string UniqUserID { get; set; }
            public string AnswSecQ1 { get; set; }
            public string AnswSecQ2 { get; set; }
            public string newpassword { get; set; }
        }

        [AllowAnonymous, HttpPost("Register")]
        public IActionResult Register([FromBody] RegisterBody b)
        {
            if (b == null || string.IsNullOrWhiteSpace(b.user_UniqueId) || string.IsNullOrEmpty(b.password) || string.IsNullOrWhiteSpace(b.user_FirstName))
                return BadRequest();
            var (salt, hash) = PasswordHash.Create(b.password);
            var user = new UserAccount
            {
                id = b.id == Guid.Empty ? Guid.NewGuid() : b.id,
                user_FirstName = b.user_FirstName, user_UniqueId = b.user_UniqueId.Trim(), email = b.email, role = b.role ?? "user",
                user_age = b.user_age, user_gender = b.user_gender, user_City = b.user_City, user_zipcode = b.user_zipcode,
                user_State = b.user_State, user_Description = b.user_Description, user_picURL = b.user_picURL,
                UserPrefMovies = b.UserPrefMovies, UserPrefTV = b.UserPrefTV, UserPrefBooks = b.UserPrefBooks, UserPrefMusic = b.UserPrefMusic,
                UserPrefSports = b.UserPrefSports, UserPrefWork = b.UserPrefWork, UserPrefHobbies = b.UserPrefHobbies,
                UserPrefActivities = b.UserPrefActivities, UserPrefComm = b.UserPrefComm, UserPrefFamily = b.UserPrefFamily,
                UserPrefConversation = b.UserPrefConversation, UserPrefPolitic = b.UserPrefPolitic, UserPrefReligion = b.UserPrefReligion,
                SecQ1 = b.SecQ1, AnswSecQ1 = b.AnswSecQ1, SecQ2 = b.SecQ2, AnswSecQ2 = b.AnswSecQ2,
                AgreedTerms = b.AgreedTerms, ProfileCreationDate = b.ProfileCreationDate,
                PasswordSalt = salt, PasswordHash = hash,
            };
            lock (store.Gate)
            {
                if (store.Users.ContainsKey(user.id) || store.FindByUniqueId(user.user_UniqueId) != null)
                    return Conflict();
                store.Users[user.id] = user;
            }
            return Ok(user.id);
        }

        // true when the unique id is already taken.
        [AllowAnonymous, HttpGet("CheckUniqID/uniqueId={uniqueId}")]
        public IActionResult CheckUniqID(string uniqueId) => Json(store.FindByUniqueId(uniqueId) != null);

        [AllowAnonymous, HttpPost("Login")]
        public IActionResult Login([FromBody] LoginBody b)
        {
            var user = store.FindByUniqueId(b?.user_UniqueId);
            if (user == null || !PasswordHash.Verify(b.password, user.PasswordSalt, user.PasswordHash))
                return Unauthorized();
            if (user.ProfileStatus == Store.StatusSuspended)
                return StatusCode(403, new { ProfileStatus = user.ProfileStatus });
            var grant = store.IssueToken(user.id);
            return Json(new
            {
                access_token = grant.Token,
                TokenExpirationTime = grant.Expires.ToString("o"),
                user.id,
                user.user_FirstName,
                user.user_UniqueId,
                user.user_picURL,
                user.user_City,
                user.user_State,
                user.user_age,
                user.user_gender,
                credits = user.Credits,
                user.ProfileStatus,
            });
        }

        [HttpGet("CheckTestUser/userId={userId}")]
        public IActionResult CheckTestUser(Guid userId)
        {
            var user = store.FindUser(userId);
            if (user == null) return NotFound();
            return Json(string.Equals(user.role, "test", StringComparison.OrdinalIgnoreCase));
        }

        // "true" while the account is active, "false" once suspended.
        [HttpGet("CheckProfileStatusActive/userId={userId}")]
        public IActionResult CheckProfileStatusActive(Guid userId)
        {
            var user = store.FindUser(userId);
            if (user == null) return NotFound();
            return Json(user.ProfileStatus != Store.StatusSuspended);
        }

        [HttpGet("CheckOwnsPrivateEvents/userId={userId}")]
        public IActionResult CheckOwnsPrivateEvents(Guid userId)
        {
            lock (store.Gate)
                return Json(store.PrivateEvents.Values.Any(e => e.ownerid == userId));
        }

        [HttpDelete("DeleteProfile/userId={userId}")]
        public IActionResult DeleteProfile(Guid userId)
        {
            if (userId != User.UserId()) return Forbid();
            if (store.FindUser(userId) == null) return NotFound();
            store.DeleteUser(userId);
            return Json(true);
        }

        // The owner sees everything, others see the public part (no e-mail, credits or security answers).
        [HttpGet("publicuserprofile/{id}")]
        public IActionResult PublicUserProfile(Guid id)
        {
            var u = store.FindUser(id);
            if (u == null) return NotFound();
            var own = id == User.UserId();
            return Json(new
            {
                u.id,
                u.user_FirstName,
                u.user_UniqueId,
                user_Email = own ? u.email : null,
                u.user_age,
                u.user_gender,
                u.user_City,
                u.user_State,
                u.user_Description,
                u.user_picURL,
                userPrefMovies = u.UserPrefMovies,
                userPrefTV = u.UserPrefTV,
                userPrefBooks = u.UserPrefBooks,
                userPrefMusic = u.UserPrefMusic,
                userPrefSports = u.UserPrefSports,
                userPrefWork = u.UserPrefWork,
                userPrefHobbies = u.UserPrefHobbies,
                userPrefActivities = u.UserPrefActivities,
                userPrefComm = u.UserPrefComm,
                userPrefFamily = u.UserPrefFamily,
                userPrefConversation = u.UserPrefConversation,
                credits = own ? u.Credits.ToString() : null,
                SecQ1 = own ? u.SecQ1 : null,
                AnswSecQ1 = own ? u.AnswSecQ1 : null,
                SecQ2 = own ? u.SecQ2 : null,
                AnswSecQ2 = own ? u.AnswSecQ2 : null,
            });
        }

        [HttpPost("updateusercontact/{id}")]
        public IActionResult UpdateUserContact(Guid id, [FromBody] ContactBody b)
        {
            if (id != User.UserId()) return Forbid();
            if (b == null) return BadRequest();
            lock (store.Gate)
            {
                var u = store.FindUser(id);
                if (u == null) return NotFound();
                if (!string.IsNullOrWhiteSpace(b.user_UniqueId))
                {
                    var other = store.FindByUniqueId(b.user_UniqueId);
                    if (other != null && other.id != id) return Conflict();
                    u.user_UniqueId = b.user_UniqueId.Trim();
                }
                if (!string.IsNullOrWhiteSpace(b.user_FirstName)) u.user_FirstName = b.user_FirstName;
                if (b.email != null) u.email = b.email;
                if (b.user_age > 0) u.user_age = b.user_age;
                if (b.user_gender != null) u.user_gender = b.user_gender;
                if (b.user_City != null) u.user_City = b.user_City;
                if (b.user_State != null) u.user_State = b.user_State;
                if (b.user_picURL != null) u.user_picURL = b.user_picURL;
                if (b.user_Description != null) u.user_Description = b.user_Description;
            }
            return Ok();
        }

        [HttpPost("updateuserpref/{id}")]
        public IActionResult UpdateUserPref(Guid id, [FromBody] PrefBody b)
        {
            if (id != User.UserId()) return Forbid();
            if (b == null) return BadRequest();
            lock (store.Gate)
            {
                var u = store.FindUser(id);
                if (u == null) return NotFound();
                u.UserPrefMovies = b.UserPrefMovies ?? u.UserPrefMovies;
                u.UserPrefTV = b.UserPrefTV ?? u.UserPrefTV;
                u.UserPrefBooks = b.UserPrefBooks ?? u.UserPrefBooks;
                u.UserPrefMusic = b.UserPrefMusic ?? u.UserPrefMusic;
                u.UserPrefSports = b.UserPrefSports ?? u.UserPrefSports;
                u.UserPrefWork = b.UserPrefWork ?? u.UserPrefWork;
                u.UserPrefHobbies = b.UserPrefHobbies ?? u.UserPrefHobbies;
                u.UserPrefActivities = b.UserPrefActivities ?? u.UserPrefActivities;
                u.UserPrefComm = b.UserPrefComm ?? u.UserPrefComm;
                u.UserPrefFamily = b.UserPrefFamily ?? u.UserPrefFamily;
                u.UserPrefConversation = b.UserPrefConversation ?? u.UserPrefConversation;
            }
            return Ok();
        }

        [HttpPost("updateuserpassword/{id}")]
        public IActionResult UpdateUserPassword(Guid id, [FromBody] PasswordBody b)
        {
            if (id != User.UserId()) return Forbid();
            if (b == null || string.IsNullOrEmpty(b.newpassword)) return BadRequest();
            lock (store.Gate)
            {
                var u = store.FindUser(id);
                if (u == null) return NotFound();
                // a wrong current password is refused as 401: the app reads it ("Login again") as "Invalid current password"
                if (!PasswordHash.Verify(b.oldpassword, u.PasswordSalt, u.PasswordHash)) return Unauthorized();
                (u.PasswordSalt, u.PasswordHash) = PasswordHash.Create(b.newpassword);
            }
            return Ok();
        }

        [HttpPost("updateusersecq/{id}")]
        public IActionResult UpdateUserSecQ(Guid id, [FromBody] SecQBody b)
        {
            if (id != User.UserId()) return Forbid();
            if (b == null || string.IsNullOrWhiteSpace(b.SecQ1) || string.IsNullOrWhiteSpace(b.SecQ2) || b.SecQ1 == b.SecQ2
                || string.IsNullOrWhiteSpace(b.AnswSecQ1) || string.IsNullOrWhiteSpace(b.AnswSecQ2))
                return BadRequest();
            lock (store.Gate)
            {
                var u = store.FindUser(id);
                if (u == null) return NotFound();
                u.SecQ1 = b.SecQ1; u.AnswSecQ1 = b.AnswSecQ1; u.SecQ2 = b.SecQ2; u.AnswSecQ2 = b.AnswSecQ2;
            }
            return Ok();
        }

        // Forgot password, step 1: the two questions of a unique id (not the answers); 404 with no body if unknown.
        [AllowAnonymous, HttpGet("getusersecq/UniqUserID={uniqUserID}")]
        public IActionResult GetUserSecQ(string uniqUserID)
        {
            var u = store.FindByUniqueId(uniqUserID);
            if (u == null) return NotFound();
            return Json(new { u.SecQ1, u.SecQ2 });
        }

        // Forgot password, step 2: both answers right (case and outer spaces ignored) sets the new password.
        [AllowAnonymous, HttpPost("userresetpassword")]
        public IActionResult UserResetPassword([FromBody] ResetBody b)
        {
            if (b == null || string.IsNullOrEmpty(b.newpassword)) return BadRequest();
            lock (store.Gate)
            {
                var u = store.FindByUniqueId(b.UniqUserID);
                if (u == null) return NotFound();
                if (!SameAnswer(u.AnswSecQ1, b.AnswSecQ1) || !SameAnswer(u.AnswSecQ2, b.AnswSecQ2)) return BadRequest();
                (u.PasswordSalt, u.PasswordHash) = PasswordHash.Create(b.newpassword);
            }
            return Ok();
        }

        static bool SameAnswer(string stored, string given) =>
            stored != null && given != null && string.Equals(stored.Trim(), given.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
