using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using Xamarin.Essentials;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FenleRen.ModelViews;
using FenleRen.Models;
using FenleRen.Pages;
using FenleRen.Pages.AddPost;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Plugin.Settings;
using Xamarin.Forms;
using System.Net;

namespace FenleRen.Services
{
    public static partial class APIService
    {
        public static async Task<bool> AddToPreMatchedPublicChatRoom(Guid userId, Guid PreMatchedId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return false;
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Post, AppSettings.ApiUrl + "api/message/" + "AddToPreMatchedPublicChatRoom/" + "UserId=" + userId + "&PreMatchedId=" + PreMatchedId);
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

		public static async Task<string> CheckUserInChatRoom(Guid userId, Guid GroupId)
		{
			string accessToken = Preferences.Get("access_token", string.Empty);
			if (!(IsConnected()))
			{
				return "error";
			}
			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
			var request = new HttpRequestMessage(HttpMethod.Get, AppSettings.ApiUrl + "api/message/" + "CheckUserInChatRoom/" + "userId=" + userId + "&GroupId=" + GroupId);
			var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
			if (response.ReasonPhrase == "Unauthorized")
			{
				if (CrossSettings.Current.Contains("ResponseCode"))
					CrossSettings.Current.Remove("ResponseCode");

				CrossSettings.Current.AddOrUpdateValue("ResponseCode", "Login again");

				return "Login again";
			}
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


		public static async Task<bool> RemoveGroupOnly(Guid userId, Guid groupId, string applyFriends)
		{

			string accessToken = Preferences.Get("access_token", string.Empty);

			if (!(IsConnected()))
			{
				return false;
			}

			var httpClient = new HttpClient();
			httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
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
	}
}
