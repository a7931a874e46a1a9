// Stand-in for the FenleRen backend (data): everything the backend keeps, in memory. One lock (Gate) guards it all.
// Each area adds its own collections and records in its own file (`partial class Store`, `partial class ...Record`).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace FenleRen.Server
{
    public partial class Store
    {
        public static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(24);
        public const string StatusActive = "Active";
        public const string StatusSuspended = "Account Suspended";

        public readonly object Gate = new object();
        public readonly Dictionary<Guid, UserAccount> Users = new Dictionary<Guid, UserAccount>();
        public readonly Dictionary<string, TokenGrant> Tokens = new Dictionary<string, TokenGrant>();
        public readonly Dictionary<string, DeviceInstallationRecord> Installations = new Dictionary<string, DeviceInstallationRecord>();
        public readonly Dictionary<Guid, PrivateEventRecord> PrivateEvents = new Dictionary<Guid, PrivateEventRecord>();

        public UserAccount FindByUniqueId(string uniqueId)
        {
            lock (Gate)
                return Users.Values.FirstOrDefault(u => string.Equals(u.user_UniqueId, uniqueId?.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public UserAccount FindUser(Guid id)
        {
            lock (Gate)
                return Users.TryGetValue(id, out var u) ? u : null;
        }

        public TokenGrant IssueToken(Guid userId)
        {
            var grant = new TokenGrant
            {
                Token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_'),
                UserId = userId,
                Expires = DateTime.UtcNow + TokenLifetime,
            };
            lock (Gate) Tokens[grant.Token] = grant;
            return grant;
        }

        public Guid? UserOfToken(string token)
        {
            lock (Gate)
            {
                if (!Tokens.TryGetValue(token, out var grant)) return null;
                if (grant.Expires < DateTime.UtcNow || !Users.ContainsKey(grant.UserId))
                {
                    Tokens.Remove(token);
                    return null;
                }
                return grant.UserId;
            }
        }

        // Removes the account and what hangs on it: its tokens, device registrations and the private events it owns.
        public void DeleteUser(Guid userId)
        {
            lock (Gate)
            {
                Users.Remove(userId);
                foreach (var t in Tokens.Where(t => t.Value.UserId == userId).Select(t => t.Key).ToList()) Tokens.Remove(t);
                foreach (var i in Installations.Where(i => i.Value.UserId == userId).Select(i => i.Key).ToList()) Installations.Remove(i);
                foreach (var e in PrivateEvents.Where(e => e.Value.ownerid == userId).Select(e => e.Key).ToList()) PrivateEvents.Remove(e);
            }
        }
    }

    public static class PasswordHash
    {
        const int Iterations = 100_000;

        public static (byte[] salt, byte[] hash) Create(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return (salt, Derive(password, salt));
        }

        public static bool Verify(string password, byte[] salt, byte[] hash) =>
            password != null && CryptographicOperations.FixedTimeEquals(Derive(password, salt), hash);

        static byte[] Derive(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
    }

    public class TokenGrant
    {
        public string Token;
        public Guid UserId;
        public DateTime Expires;
    }

    public partial class UserAccount
    {
        public Guid id;
        public string user_FirstName, user_UniqueId, email, role, user_gender, user_City, user_zipcode, user_State, user_Description, user_picURL;
        public int user_age;
        public string UserPrefMovies, UserPrefTV, UserPrefBooks, UserPrefMusic, UserPrefSports, UserPrefWork, UserPrefHobbies,
            UserPrefActivities, UserPrefComm, UserPrefFamily, UserPrefConversation, UserPrefPolitic, UserPrefReligion;
        public string SecQ1, AnswSecQ1, SecQ2, AnswSecQ2;
        public int AgreedTerms;
        public string ProfileCreationDate;
        public byte[] PasswordSalt, PasswordHash;
        public string ProfileStatus = Store.StatusActive;
        public int Credits;
    }

    public class DeviceInstallationRecord
    {
        public string InstallationId, Platform, PushChannel;
        public List<string> Tags = new List<string>();
        public Guid UserId;
    }

    // The events area fills in the rest of a private event (partial); accounts only need its owner.
    public partial class PrivateEventRecord
    {
        public Guid id;
        public Guid ownerid;
    }
}
