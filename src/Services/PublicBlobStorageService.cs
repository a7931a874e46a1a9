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
    public static class PublicBlobStorageService
    {
        // ID List For Public Event Container
        public static List<Guid> PublicIdList = new List<Guid>();
        // ID List For Private Event Container
        public static List<Guid> PrivateIdList = new List<Guid>();
        // ID List For Users Container
        public static List<Guid> UserIdList = new List<Guid>();
        static readonly CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(AppSettings.StorageUrl);
        static readonly CloudBlobClient blobClient = cloudStorageAccount.CreateCloudBlobClient();
        static readonly CloudBlobContainer publicblobContainer = blobClient.GetContainerReference(AppSettings.StoragePublicEvents);

        // Get List Of Public Event Images By Filtering Event Image Urls With ID List
        public static async Task<List<OnlineImage>> GetPublicListBlob()
        {
            //Ensure That Container Exists
            await publicblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            List<OnlineImage> PublicBlobItemList = new List<OnlineImage>();

            if (publicblobContainer != null)
            {
                //for each id in the idlist
                foreach (Guid EventEachId in PublicIdList)
                {
                    // get reference of the blob
                    CloudBlob EventBlob = publicblobContainer.GetBlobReference(EventEachId.ToString());

                    //add imageurl of the blob to the list (getting them 1 by 1 from the id list)
                    PublicBlobItemList.Add(new OnlineImage
                    {
                        ImageURL = EventBlob.Uri.AbsoluteUri,
                        FileName = EventBlob.Uri.Segments.Last()
                    });

                }
            }
            return PublicBlobItemList;
        }
        // Gets the Blob Image of the Public Event asked
        public static async Task<OnlineImage> GetSinglePublicBlob(Guid eventId)
        {
            //Ensure That Container Exists
            await publicblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);
            BlobContinuationToken continuationToken = null;

            //Set 1 by 1 Image Properties of the current Event Asked
            OnlineImage PublicBlobItem = new OnlineImage();

            if (publicblobContainer != null)
            {
                BlobResultSegment PublicResult = await publicblobContainer.ListBlobsSegmentedAsync(eventId.ToString(), continuationToken);
                if(PublicResult != null)
                {
                    IListBlobItem PublicLast = PublicResult.Results.First();
                    PublicBlobItem.ImageURL = PublicLast.Uri.AbsoluteUri;
                    PublicBlobItem.FileName = PublicLast.Uri.Segments.Last();
                }
            }
            else
            {
                BlobResultSegment PublicResult2 = await publicblobContainer.ListBlobsSegmentedAsync("EventPic_Default", continuationToken);
                if(PublicResult2 != null)
                {
                    IListBlobItem PublicLast2 = PublicResult2.Results.First();
                    PublicBlobItem.ImageURL = PublicLast2.Uri.AbsoluteUri;
                    PublicBlobItem.FileName = PublicLast2.Uri.Segments.Last();
                }
            }
            return PublicBlobItem;
        }
        //Upload Event on Azure Container
        public static async Task<string> UploadPublicBlob(Stream file, string extension, Guid eventId, string prevURL)
        {

            //Ensure That Container Exists
            await publicblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            await DeletePublicBlob(extension, eventId);

            //UPLOAD NEW VERSION
            int version = 0;
            if (publicblobContainer != null)
            {
                //Split Filename
                if (prevURL != null)
                {
                    try
                    {
                        try
                        {
                            prevURL = prevURL.Replace(AppSettings.StorageUrlPublic, string.Empty).Split('.').First().Split('_').Last();
                        }
                        catch
                        {
                            prevURL = "0";
                        }
                        try
                        {
                            prevURL = prevURL.Substring(1);
                        }
                        catch
                        {
                            prevURL = "0";
                        }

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

                int newVersion = version + 1;
                //Create the File Type For Upload With Version Number
                string fileName = eventId.ToString() + "_v" + newVersion.ToString() + extension;

                //Get the File that we will upload from the parameters above
                CloudBlockBlob blockBlob = publicblobContainer.GetBlockBlobReference(fileName);

                //Upload the file to Azure Cloud
                await blockBlob.UploadFromStreamAsync(file);

                return blockBlob.Uri.AbsoluteUri;
            }
            return string.Empty;
        }

        // Deletes The First Existing Version Of The Event Image inside Public Events Storage
        public static async Task<bool> DeletePublicBlob(string extension, Guid eventId)
        {
            BlobContinuationToken continuationToken = null;
            //Ensure That Container Exists
            await publicblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            if (publicblobContainer != null)
            {
                //Delete Possibly Existing Versions inside Azure
                //look for the existing versions
                BlobResultSegment result = await publicblobContainer.ListBlobsSegmentedAsync(eventId.ToString(), continuationToken);
                if (result != null)
                {
                    if (result.Results != null)
                    {
                        if (result.Results.Count() > 0)
                        {
                            try
                            {
                                string name = result.Results.First().Uri.Segments.Last();
                                CloudBlockBlob eventblob = publicblobContainer.GetBlockBlobReference(name);
                                return await eventblob.DeleteIfExistsAsync();
                            }
                            catch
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
                else
                {
                    return false;
                }
            }
            return false;
        }
    }
}
