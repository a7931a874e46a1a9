/*
 * Keeps user pictures in one Azure blob container and hands them to callers as OnlineImage pairs
 * of URL and file name. Names follow userId/foldertype/pic_vN plus an extension, where foldertype
 * is profilepic or an other/pic1 to other/pic4 subfolder, and each upload raises N by one. Most
 * methods first create the container with public blob read access if it is missing. UploadUserBlob
 * removes an existing picture through DeleteUserBlob and then parses the old version from prevURL.
 * GetListUserBlob reads the shared static UserIdList, which callers fill beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using FenleRen.Models;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using System.IO;
using System.ComponentModel.Design;
using System.Drawing;
namespace FenleRen.Services
{
    public static class UserBlobStorageService
    {
        // ID List For Users Container
        public static List<Guid> UserIdList = new List<Guid>();
        /// <summary>
        /// Static initializers run on first use of the class, so a malformed StorageUrl fails there
        /// and surfaces as TypeInitializationException from whichever member was touched first.
        /// </summary>
        static readonly CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(AppSettings.StorageUrl);
        static readonly CloudBlobClient blobClient = cloudStorageAccount.CreateCloudBlobClient();
        static readonly CloudBlobContainer userblobContainer = blobClient.GetContainerReference(AppSettings.StorageUsers);

        // Get List Of User Profile Images By Filtering User Profile Image Urls With ID List

        public static async Task<List<OnlineImage>> GetListUserBlob()
        {
            //Ensure That Container Exists
            await userblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            // Entries follow the order of UserIdList, and an empty list gives an empty result.
            // URLs come from local blob references, so an id with no uploaded blob still gets an
            // entry whose file name is the id itself.
            List<OnlineImage> UserBlobItemList = new List<OnlineImage>();

            if (userblobContainer != null)
            {
                //for each id in the idlist
                foreach (Guid UserEachId in UserIdList)
                {
                    // get reference of the blob
                    CloudBlob UserBlob = userblobContainer.GetBlobReference(UserEachId.ToString());

                    //add imageurl of the blob to the list (getting them 1 by 1 from the id list)
                    UserBlobItemList.Add(new OnlineImage
                    {
                        ImageURL = UserBlob.Uri.AbsoluteUri,
                        FileName = UserBlob.Uri.Segments.Last()
                    });

                }
            }
            return UserBlobItemList;
        }
        // Gets the Blob Images of the User asked
        public static async Task<List<OnlineImage>> GetSingleUserBlob(Guid userId, string foldertype)
        {
            //Ensure That Container Exists
            await userblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);
            // Left null throughout, so each listing below reads only its first result segment.
            BlobContinuationToken continuationToken = null;

            //Set 1 by 1 Image Properties of the current User Profile Pic Asked
            OnlineImage UserBlobItem = new OnlineImage();
            List<OnlineImage> UserBlobItemList = new List<OnlineImage>();
            BlobResultSegment result = null;
            BlobResultSegment result1 = null;
            BlobResultSegment result2 = null;
            BlobResultSegment result3 = null;
            BlobResultSegment result4 = null;
            // Collects the non-null segments of the four other/picK listings so they can be
            // flattened in pic1 to pic4 order.
            List<BlobResultSegment> results = new List<BlobResultSegment>();

            if (userblobContainer != null)
            {
                //Check for the type of the blob for that user (Single or All of user's items and other folder or profilepic?)
                if (foldertype == "profilepic")
                {
                    //Get All Items For The User Anyway
                    result = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/profilepic/", continuationToken);
                }
                // Contains matches both "other" and a single subfolder value such as "other/pic2",
                // and either way all four picture folders are listed.
                if (foldertype.Contains("other"))
                {
                    //Get All Items For The User Anyway
                    result1 = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/other/pic1/", continuationToken);
                    result2 = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/other/pic2/", continuationToken);
                    result3 = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/other/pic3/", continuationToken);
                    result4 = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/other/pic4/", continuationToken);
                }
                // Lists every blob whose name starts with the user id.
                if (foldertype == "all")
                {
                    //Get All Items For The User Anyway
                    result = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString(), continuationToken);
                }

                if (foldertype == "profilepic")
                {
                    //Get Last Item From ProfilePic List - Get logo if user hasn't uploaded a pic lately or laod error occurred
                    try
                    {
                        // Blob listings come back in lexical name order, so Last takes the
                        // greatest name under the prefix. An empty folder makes Last throw
                        // InvalidOperationException, which switches to the default image below.
                        IListBlobItem last = result.Results.Last();
                        UserBlobItem.ImageURL = last.Uri.AbsoluteUri;
                        UserBlobItem.FileName = last.Uri.Segments.Last();
                        UserBlobItemList.Add(UserBlobItem);
                    }
                    catch
                    {
                        try
                        {
                            if (UserBlobItemList.Count() == 0)
                            {
                                // Falls back to the last blob whose name starts with
                                // ProfilePic_Default. If that listing is empty or fails, the empty
                                // catch leaves the returned list empty.
                                BlobResultSegment defaultResult = await userblobContainer.ListBlobsSegmentedAsync("ProfilePic_Default", continuationToken);

                                if (defaultResult != null)
                                {
                                    if (defaultResult.Results != null)
                                    {
                                        if (defaultResult.Results.Last() != null)
                                        {
                                            IListBlobItem last2 = defaultResult.Results.Last();
                                            UserBlobItem.ImageURL = last2.Uri.AbsoluteUri;
                                            UserBlobItem.FileName = last2.Uri.Segments.Last();
                                            UserBlobItemList.Add(UserBlobItem);
                                        }
                                    }

                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                else if (foldertype == "other")
                {
                    if (result1 != null)
                    {
                        results.Add(result1);
                    }
                    if (result2 != null)
                    {
                        results.Add(result2);
                    }
                    if (result3 != null)
                    {
                        results.Add(result3);
                    }
                    if (result4 != null)
                    {
                        results.Add(result4);
                    }

                    if (results != null)
                    {
                        foreach (BlobResultSegment eachResult in results)
                        {
                            if (eachResult != null)
                            {
                                if (eachResult.Results != null)
                                {
                                    //Modified list that prevents changing of list's
                                    //IListBlobItems while it is being iterated
                                    foreach (IListBlobItem result33 in eachResult.Results.ToList())
                                    {
                                        // Each blob becomes its own OnlineImage. With two versions
                                        // in pic1 and one in pic3, for example, the result holds
                                        // three images, pic1's two first.
                                        if (result33 != null)
                                        {
                                            OnlineImage newimage = new OnlineImage();
                                            newimage.ImageURL = result33.Uri.ToString();
                                            newimage.FileName = result33.Uri.Segments.Last();
                                            UserBlobItemList.Add(newimage);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return UserBlobItemList;
        }
        //Upload Profile Pic on Azure Container
        public static async Task<string> UploadUserBlob(Stream file, string extension, Guid userId, string prevURL, string foldertype)
        {

            //Ensure That Container Exists
            await userblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            //DELETE EXISTING ITEM 
            await DeleteUserBlob(userId, foldertype);

            //UPLOAD NEW VERSION
            int version = 0;
            // DeleteUserBlob has already removed the first existing blob in this folder before the
            // new one is written.
            if (userblobContainer != null)
            {
                //Get Version From Name
                if (prevURL != null)
                {
                    try
                    {
                        try
                        {
                            // Example: prevURL made of StorageUrlUsers followed by
                            // userId/profilepic/pic_v3.jpg becomes userId/profilepic/pic_v3.jpg
                            // after the prefix is removed, then userId/profilepic/pic_v3 before
                            // the first dot, then v3 after the last underscore.
                            prevURL = prevURL.Replace(AppSettings.StorageUrlUsers, string.Empty).Split('.').First().Split('_').Last();
                        }
                        catch
                        {
                            prevURL = "0";
                        }
                        try
                        {
                            // Drops the leading v, turning v3 into 3. An empty string makes
                            // Substring throw, which resets the value to 0.
                            prevURL = prevURL.Substring(1);
                        }
                        catch
                        {
                            prevURL = "0";
                        }

                        // A non-numeric remainder leaves version at 0, so the next name becomes
                        // pic_v1. A null prevURL has the same result.
                        if (int.TryParse(prevURL, out int myV1))
                        {
                            version = int.Parse(prevURL);
                        }
                    }
                    catch
                    {
                        prevURL = "0";
                    }

                }

                // Example: foldertype "other/pic2", extension ".png" and a previous version of 4
                // give userId/other/pic2/pic_v5.png. No dot is added here, so the extension has to
                // carry its own.
                int newVersion = version + 1;
                //Create the File Type For Upload With Version Number
                string fileName = userId.ToString() + "/" + foldertype + "/" + "pic_v" + newVersion.ToString() + extension;

                //Get the File that we will upload from the parameters above
                CloudBlockBlob blockBlob = userblobContainer.GetBlockBlobReference(fileName);

                //Upload the file to Azure Cloud
                await blockBlob.UploadFromStreamAsync(file);

                // The returned absolute URL is the form that the next call expects as prevURL when
                // it parses the version.
                return blockBlob.Uri.AbsoluteUri;
            }
            return string.Empty;
        }

        //Deletes The First Existing Item In The User's Folder (profilepic, other or all)
        public static async Task<bool> DeleteUserBlob(Guid userId, string foldertype)
        {
            // Only the first listed segment is examined, and only its first blob is deleted. With
            // several versions in a folder, one call removes the lexically smallest name.
            BlobContinuationToken continuationToken = null;
            BlobResultSegment result = null;
            //Ensure That Container Exists
            await userblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            if (userblobContainer != null)
            {
                //Delete Possibly Existing Versions inside Azure
                //look for the existing versions
                if (foldertype == "profilepic")
                {
                    //Get All Items For The User Anyway
                    result = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/profilepic/", continuationToken);
                }
                // Here foldertype names the exact subfolder, so "other/pic3" lists just that
                // picture's versions.
                if (foldertype.Contains("other"))
                {
                    //Get The Items Of That Picture's Folder (other/pic1 ... other/pic4)
                    result = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString() + "/" + foldertype + "/", continuationToken);
                }
                if (foldertype == "all")
                {
                    //Get All Items For The User Anyway
                    result = await userblobContainer.ListBlobsSegmentedAsync(userId.ToString(), continuationToken);
                }
                if (result != null)
                {
                    if (result.Results != null)
                    {
                        if (result.Results.Count() > 0)
                        {
                            try
                            {
                                if (result.Results.First() != null)
                                {
                                    if (result.Results.First().Uri.Segments != null)
                                    {
                                        // Turns the blob URL back into a blob name by removing the
                                        // configured base URL, which therefore has to match the
                                        // container URL prefix exactly.
                                        string name = result.Results.First().Uri.ToString().Replace(AppSettings.StorageUrlUsers, "");
                                        if (name != null)
                                        {
                                            CloudBlockBlob userblob = userblobContainer.GetBlockBlobReference(name);
                                            // Returns true only when a blob was actually removed.
                                            // Any exception in this block is swallowed, and the
                                            // method then ends with false.
                                            return await userblob.DeleteIfExistsAsync();
                                        }
                                    }
                                }
                            }
                            catch
                            {

                            }
                        }
                        else
                        {
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }

                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        //Deletes Every Blob Whose Name Starts With The UserId Followed By The Extension
        public static async Task<bool> DeleteUserBlobExtension(Guid userId, string extension)
        {

            // The name is a prefix, not a file. With extension "/other" it lists everything under
            // the user's other folder, and with "/profilepic" every profile picture version.
            string fileName = userId.ToString() + extension;
            BlobContinuationToken blobContinuationToken = new BlobContinuationToken();
            // Passing true requests a flat listing, so blobs in nested folders come back as blob
            // items rather than as directory entries.
            var results = await userblobContainer.ListBlobsSegmentedAsync(fileName, true, BlobListingDetails.None, default(int?), blobContinuationToken, default(BlobRequestOptions), default(OperationContext));
            blobContinuationToken = results.ContinuationToken;
            if(results != null)
            {
                try
                {
                    var blobList = results.Results;
                    // Items that are not CloudBlob yield null tasks and are dropped. The deletions
                    // run concurrently, and any failure is swallowed, so the method reports true
                    // regardless.
                    await Task.WhenAll(blobList.Select(item => (item as CloudBlob)?.DeleteIfExistsAsync()).Where(task => task != null));
                }
                catch
                {

                }
            }
            return true;

        }

        //Rename
        public static async Task<bool> RenameAsync(Guid userId, string newextension, string oldextension)
        {
            var blobContinuationToken = new BlobContinuationToken();
            var oldFileName = userId.ToString() + oldextension;

            await userblobContainer.CreateIfNotExistsAsync();
            // Lists the blobs in the virtual directory named by userId followed by oldextension.
            var results = await userblobContainer.GetDirectoryReference(oldFileName).ListBlobsSegmentedAsync(blobContinuationToken);
            if(results != null)
            {
                if(results.Results != null)
                {
                    if(results.Results.Count() > 0)
                    {
                        foreach(IListBlobItem blobItem in results.Results)
                        {
                            if(blobItem !=null)
                            {
                                if(blobItem.Uri != null)
                                {
                                    var oldBlobName = blobItem.Uri.ToString().Replace(AppSettings.StorageUrlUsers, "");
                                    var oldBlob = userblobContainer.GetBlockBlobReference(oldBlobName);
                                    // String.Replace swaps every occurrence. For example,
                                    // oldextension "/other/pic1" and newextension "/other/pic2"
                                    // turn userId/other/pic1/pic_v2.jpg into
                                    // userId/other/pic2/pic_v2.jpg.
                                    var newBlob = userblobContainer.GetBlockBlobReference(oldBlobName.Replace(oldextension, newextension));
                                    if(oldBlob != null && newBlob != null)
                                    {
                                        // StartCopyAsync only starts a server-side copy, and the
                                        // source is deleted right after without checking the copy
                                        // state.
                                        await newBlob.StartCopyAsync(oldBlob);
                                        await oldBlob.DeleteIfExistsAsync();
                                    }

                                }
                            }
                        }
                    }
                }
            }


            // Reports true whether or not any blob was found or moved.
            return true;
        }
    }
}
