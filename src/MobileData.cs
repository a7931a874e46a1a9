/*
 * Reads the logged-in user's id from Preferences, giving Guid.Empty when none is stored or it
 * fails to parse.
 */
using System;
using Xamarin.Essentials;

namespace FenleRen
{
    public static class MobileData
    {
        public static class SQLiteDb
        {
            public static Guid Get_UserId()
            {
                return Guid.TryParse(Preferences.Get("user_id", string.Empty), out Guid userId) ? userId : Guid.Empty;
            }
        }
    }
}
