/*
 * Wraps the backend's chat room, group and message endpoints for the app. Every method follows the
 * same path: read the bearer token from Preferences, return a failure value early when
 * IsConnected() reports false, build a new HttpClient carrying that token, send one request, and
 * turn the response into a bool, a string or a deserialized model. Parameters are not sent as a
 * query string; they are concatenated into the URL path after the action name. Any call that gets
 * an "Unauthorized" reason phrase replaces the shared "ResponseCode" setting with "Login again",
 * which is how these methods tell the rest of the app that the session has expired. No method
 * depends on another having run first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FenleRen.Models;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Plugin.Settings;
using Xamarin.Forms;
using System.Net;

namespace FenleRen.Services
{
    public static partial class APIService
    {
        /// <summary>
        /// Returns true only when the server answers 201 Created. A 200 OK or any other status
        /// yields false, as do being offline and an unauthorized response. The path segment is
        /// spelled "UserId=" with a capital U, unlike the other endpoints here.
        /// </summary>
        public static async Task<bool> AddToPreMatchedPublicChatRoom(Guid userId, Guid PreMatchedId)
		{
			// The token is read before the connectivity check. A missing token comes back as an
			// empty string rather than null.
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			// Because each call creates its own HttpClient, the Authorization header set next
			// applies only to this request, and no client state is shared between methods.
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			// There is no '?', so the parameters become part of the path, giving
			// .../AddToPreMatchedPublicChatRoom/UserId=<guid>&PreMatchedId=<guid>. Each Guid is
			// written in its default 36-character hyphenated form.
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "AddToPreMatchedPublicChatRoom/" + "UserId=" + userId + "&PreMatchedId=" + PreMatchedId);
			// ResponseContentRead makes the await finish only after the whole body is buffered.
			// Transport exceptions thrown by SendAsync are not caught here and propagate to the
			// caller.
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			// The test compares the reason phrase text, not the status code, so it matches only
			// when the server sends exactly "Unauthorized".
			if (response.ReasonPhrase == "Unauthorized")
			{
				// Removing the key and then writing it leaves a single "Login again" value,
				// whatever was stored there before.
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}
			if (response.StatusCode == System.Net.HttpStatusCode.Created)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Follows the same flow and result rule as AddToPreMatchedPublicChatRoom: true only on 201
		/// Created, false when offline, unauthorized or on any other status.
		/// </summary>
		public static async Task<bool> CreateOwnerFriendGroupChatRoom(Guid userId, Guid OwnerFriendGroupId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "CreateOwnerFriendGroupChatRoom/" + "userId=" + userId + "&OwnerFriendGroupId=" + OwnerFriendGroupId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}
			if (response.StatusCode == System.Net.HttpStatusCode.Created)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The FriendshipId argument is sent under the FriendGroupId segment name, so the server
		/// receives it as FriendGroupId.
		/// </summary>
		public static async Task<bool> CreateFriendGroupPrivateChatRoom(Guid userId, Guid FriendshipId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "CreateFriendGroupPrivateChatRoom/" + "userId=" + userId + "&FriendGroupId=" + FriendshipId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}
			if (response.StatusCode == System.Net.HttpStatusCode.Created)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The public and private room variants differ only in the action name. Both put userId,
		/// GroupId and EventId in the path, in that order.
		/// </summary>
		public static async Task<bool> CreatePublicGroupChatRoom(Guid userId, Guid GroupId, Guid EventId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "CreatePublicGroupChatRoom/" + "userId=" + userId + "&GroupId=" + GroupId + "&EventId=" + EventId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}
			if (response.StatusCode == System.Net.HttpStatusCode.Created)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only on 201 Created. Every other outcome, including an unauthorized response that
		/// also sets ResponseCode, returns false.
		/// </summary>
		public static async Task<bool> CreatePrivateGroupChatRoom(Guid userId, Guid GroupId, Guid EventId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "CreatePrivateGroupChatRoom/" + "userId=" + userId + "&GroupId=" + GroupId + "&EventId=" + EventId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}
			if (response.StatusCode == System.Net.HttpStatusCode.Created)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Maps the answer to one of four strings: "Login again", "User in room", "User not in
		/// room" or "Room does not exist". Being offline and every other combination give "error".
		/// The room state travels in the HTTP reason phrase, and the response body is never read.
		/// </summary>
		public static async Task<string> CheckUserInChatRoom(Guid userId, Guid GroupId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return "error";
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			// This is a GET, unlike the room creation calls above, which POST with an empty body.
			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/message/" + "CheckUserInChatRoom/" + "userId=" + userId + "&GroupId=" + GroupId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				// The returned text is the same as the value stored in ResponseCode, so callers
				// can compare the result directly.
				return "Login again";
			}
			// Each branch needs both status 200 and the exact phrase. A 200 with a different
			// phrase, or a matching phrase with another status, falls through to "error".
			if (response.StatusCode == System.Net.HttpStatusCode.OK & response.ReasonPhrase == "User in room")
			{
                return "User in room";
			}
			else
            if (response.StatusCode == System.Net.HttpStatusCode.OK & response.ReasonPhrase == "User not in room")
			{
                return "User not in room";
			}
			else
            if (response.StatusCode == System.Net.HttpStatusCode.OK & response.ReasonPhrase == "Room does not exist")
			{
                return "Room does not exist";
			}
			return "error";
		}


		/// <summary>
		/// Here success means 200 OK rather than 201 Created. OK is tested before the reason
		/// phrase, so an OK response returns true without touching the ResponseCode setting.
		/// </summary>
		public static async Task<bool> RemoveGroupOnly(Guid userId, Guid groupId, string applyFriends)
		{

			string accessToken = Preferences.Get("access_token", string.Empty);

			if (!(IsConnected()))
			{
				return false;
			}

			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			// applyFriends is concatenated into the path as is. A null value adds nothing after
			// "applyFriends=", because string concatenation treats null as empty.
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_group/" + "RemoveMemberGroupOnly/" + "userId=" + userId + "&groupId=" + groupId + "&applyFriends=" + applyFriends);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				return true;
			}
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}

			return false;

		}

		/// <summary>
		/// Identical to RemoveGroupOnly except for the action name, RemoveMemberGroupInt, under
		/// api/public_group/.
		/// </summary>
		public static async Task<bool> RemoveGroupInt(Guid userId, Guid groupId, string applyFriends)
		{

			string accessToken = Preferences.Get("access_token", string.Empty);

			if (!(IsConnected()))
			{
				return false;
			}

			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_group/" + "RemoveMemberGroupInt/" + "userId=" + userId + "&groupId=" + groupId + "&applyFriends=" + applyFriends);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				return true;
			}
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}

			return false;

		}

		/// <summary>
		/// Calls RemoveMemberGroupInt under api/private_group/ instead of api/public_group/. The
		/// flow and results match RemoveGroupInt.
		/// </summary>
		public static async Task<bool> RemovePrivateGroupInt(Guid userId, Guid groupId, string applyFriends)
        {
			string accessToken = Preferences.Get("access_token", string.Empty);

			if (!(IsConnected()))
			{
				return false;
			}

			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_group/" + "RemoveMemberGroupInt/" + "userId=" + userId + "&groupId=" + groupId + "&applyFriends=" + applyFriends);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				return true;
			}
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}

			return false;
		}

		/// <summary>
		/// True only on 200 OK. Being offline, an unauthorized response and every other status
		/// return false. The request is a POST with both ids in the path and no body.
		/// </summary>
		public static async Task<bool> DeletePrivateGroup(Guid userId, Guid groupId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);

			if (!(IsConnected()))
			{
				return false;
			}

			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_group/" + "DeletePrivateGroup/" + "userId=" + userId + "&groupId=" + groupId );
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.StatusCode == System.Net.HttpStatusCode.OK)
			{
				return true;
			}
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return false;
			}

			return false;
		}

		#region Groups
		/// <summary>
		/// Returns the deserialized result, or null in four cases: offline, unauthorized, any
		/// non-2xx status, or an exception from Json.NET while parsing. Callers can tell the
		/// unauthorized case apart only by reading the ResponseCode setting afterwards.
		/// </summary>
		public static async Task<RootObjectPublicGroups> GetAllPublicGroupsChunks(Guid userId, Guid lastId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			// The path ends with userId=<guid>&lastId=<guid>. Whatever Guid the caller passes as
			// lastId is sent unchanged.
			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_group/" + "GetAllPublicGroupsChunks/" + "userId=" + userId.ToString() + "&lastId=" + lastId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			// The body is read before any status check. ConfigureAwait(false) lets the rest of the
			// method, including the CrossSettings writes, continue on a thread-pool thread rather
			// than the caller's context.
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			// Any status outside 200–299 that is not the unauthorized case ends here with null.
			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			// The new instance is replaced by the deserialization result. If parsing throws, null
			// is returned in its place.
			RootObjectPublicGroups returnvalue = new RootObjectPublicGroups();
			try
			{
				// Json.NET maps the body onto RootObjectPublicGroups by property name, and members
				// absent from the JSON keep their default values.
				returnvalue = JsonConvert.DeserializeObject<RootObjectPublicGroups>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// Same flow as GetAllPublicGroupsChunks, but against api/private_group/ and deserialized
		/// as RootObjectPrivateGroups.
		/// </summary>
		public static async Task<RootObjectPrivateGroups> GetAllPrivateGroupsChunks(Guid userId, Guid lastId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_group/" + "GetAllPrivateGroupsChunks/" + "userId=" + userId.ToString() + "&lastId=" + lastId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			RootObjectPrivateGroups returnvalue = new RootObjectPrivateGroups();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateGroups>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// Also calls api/private_group/, under the GetAllOwnerGroupsChunks action. The null cases
		/// match the other chunk getters.
		/// </summary>
		public static async Task<RootObjectOwnerGroups> GetAllOwnerGroupsChunks(Guid userId, Guid lastId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_group/" + "GetAllOwnerGroupsChunks/" + "userId=" + userId.ToString() + "&lastId=" + lastId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			RootObjectOwnerGroups returnvalue = new RootObjectOwnerGroups();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectOwnerGroups>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// Fetches the members of one public group for userId. Returns null when offline,
		/// unauthorized, on a non-2xx status or on a parse exception.
		/// </summary>
		public static async Task<RootObjectPublicGroupMembers> GetPublicGroupMembers(Guid userId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/public_group/" + "GetPublicGroupMembers/" + "userId=" + userId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			RootObjectPublicGroupMembers returnvalue = new RootObjectPublicGroupMembers();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectPublicGroupMembers>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// The private variant also needs eventId, which goes between userId and groupId in the
		/// path.
		/// </summary>
		public static async Task<RootObjectPrivateGroupMembers> GetPrivateGroupMembers(Guid userId, Guid eventId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_group/" + "GetPrivateGroupMembers/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			RootObjectPrivateGroupMembers returnvalue = new RootObjectPrivateGroupMembers();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateGroupMembers>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// Same parameters and null rules as GetPrivateGroupMembers, but it calls
		/// GetPrivateGroupFriends and deserializes into RootObjectPrivateGroupFriends.
		/// </summary>
		public static async Task<RootObjectPrivateGroupFriends> GetPrivateGroupFriends(Guid userId, Guid eventId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/private_group/" + "GetPrivateGroupFriends/" + "userId=" + userId.ToString() + "&eventId=" + eventId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			RootObjectPrivateGroupFriends returnvalue = new RootObjectPrivateGroupFriends();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectPrivateGroupFriends>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}

		/// <summary>
		/// Any 2xx status counts as success, not only 200, so 201 or 204 also return true. Being
		/// offline or unauthorized returns false.
		/// </summary>
		public static async Task<bool> DeletePublicGroupMember(Guid memberId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return false;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_group/" + "DeletePublicGroupMember/" + "memberId=" + memberId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return false;
			}

			if (response.IsSuccessStatusCode)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// The raw response body is returned whatever the status code, so a server error with a
		/// non-empty body comes back as text. Only an empty body, or being offline, gives "error".
		/// An unauthorized response gives "Login again".
		/// </summary>
		public static async Task<string> DeletePrivateGroupMember(Guid ownerId, Guid groupId, string memberIds)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return "error";
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			// memberIds is appended after "memberIds=" exactly as the caller formatted it, with no
			// URL encoding applied.
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_group/" + "DeletePrivateGroupMember/" + "ownerId=" + ownerId.ToString() + "&groupId=" + groupId.ToString() + "&memberIds=" + memberIds);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return "Login again";
			}

			// string.IsNullOrEmpty covers both a null and an empty body.
			if (string.IsNullOrEmpty(content))
			{
				return "error";
			}
			else
			{
				return content;
			}
		}

		/// <summary>
		/// Returns the body text, "Login again" on an unauthorized response, or "error" when
		/// offline or when the body is empty. The status code itself is not checked.
		/// </summary>
		public static async Task<string> FlagPublicGroupMember(Guid userId, Guid groupId, Guid memberId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return "error";
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_group/" + "FlagPublicGroupMember/" + "userId=" + userId.ToString() + "&groupId=" + groupId.ToString() + "&memberId=" + memberId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return "Login again";
			}

			if (string.IsNullOrEmpty(content))
			{
				return "error";
			}
			else
			{
				return content;
			}
		}

		/// <summary>
		/// The argument order here is userId, memberId, groupId, while FlagPublicGroupMember takes
		/// userId, groupId, memberId. All three are Guids, so swapping them still compiles.
		/// </summary>
		public static async Task<string> FlagPrivateGroupMember(Guid userId, Guid memberId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return "error";
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/private_group/" + "FlagPrivateGroupMember/" + "userId=" + userId.ToString() + "&memberId=" + memberId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return "Login again";
			}

			if (string.IsNullOrEmpty(content))
			{
				return "error";
			}
			else
			{
				return content;
			}
		}

		/// <summary>
		/// Uses the same string contract as the flag methods: the body text on any non-empty
		/// response, "Login again" when unauthorized, and "error" when offline or when the body is
		/// empty.
		/// </summary>
		public static async Task<string> VoteClosePublicGroup(Guid userId, Guid groupId)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			if (!APIService.IsConnected())
			{
				return "error";
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/public_group/" + "VoteClosePublicGroup/" + "userId=" + userId.ToString() + "&groupId=" + groupId.ToString());
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return "Login again";
			}

			if (string.IsNullOrEmpty(content))
			{
				return "error";
			}
			else
			{
				return content;
			}
		}
		#endregion

		#region Messages
		/// <summary>
		/// Returns the deserialized messages of one chat room, or null when offline, unauthorized,
		/// on a non-2xx status or on a parse exception.
		/// </summary>
		public static async Task<RootObjectGroupMessages> GetAllMessage(Guid userId, Guid chatRoomId, string lastMessageDate)
		{
			var access_token = Preferences.Get("access_token", string.Empty);

			// Spaces become '_' and slashes become '-', so the text fits in a single path segment;
			// for example "a/b c" becomes "a-b_c". This runs before the connectivity check, so a
			// null lastMessageDate throws here.
			lastMessageDate = lastMessageDate.Replace(" ", "_").Replace("/", "-");

			if (!APIService.IsConnected())
			{
				return null;
			}

			HttpClient httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", access_token);

			// The rewritten lastMessageDate is the last path segment. The userId and chatRoomId
			// Guids come before it in their default hyphenated form.
			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/message/" + "GetAllMessage/" + "userId=" + userId.ToString() + "&chatRoomId=" + chatRoomId.ToString() + "&lastMessageDate=" + lastMessageDate);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
				{
					CrossSettings.Current.Remove("ResponseCode");
				}
				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");
				return null;
			}

			if (!response.IsSuccessStatusCode)
			{
				return null;
			}

			// The new instance is overwritten by the parsed result. If Json.NET throws, the method
			// returns null instead.
			RootObjectGroupMessages returnvalue = new RootObjectGroupMessages();
			try
			{
				returnvalue = JsonConvert.DeserializeObject<RootObjectGroupMessages>(content);
			}
			catch
			{
				return null;
			}

			return returnvalue;
		}
		#endregion
	}
}
