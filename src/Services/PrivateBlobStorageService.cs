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
    public static class PrivateBlobStorageService
    {
        // ID List For Private Event Container
        public static List<Guid> PrivateIdList = new List<Guid>();
        static readonly CloudStorageAccount cloudStorageAccount = CloudStorageAccount.Parse(AppSettings.StorageUrl);
        static readonly CloudBlobClient blobClient = cloudStorageAccount.CreateCloudBlobClient();
        static readonly CloudBlobContainer privateblobContainer = blobClient.GetContainerReference(AppSettings.StoragePrivateEvents);
        // Get List Of Private Event Images By Filtering Event Image Urls With ID List
        public static async Task<List<OnlineImage>> GetListPrivateBlob()
        {
            //Ensure That Container Exists
            await privateblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            List<OnlineImage> PrivateBlobItemList = new List<OnlineImage>();

            if (privateblobContainer != null)
            {
                //for each id in the idlist
                foreach (Guid EventEachId in PrivateIdList)
                {
                    // get reference of the blob
                    CloudBlob EventBlob = privateblobContainer.GetBlobReference(EventEachId.ToString());

                    //add imageurl of the blob to the list (getting them 1 by 1 from the id list)
                    PrivateBlobItemList.Add(new OnlineImage
                    {
                        ImageURL = EventBlob.Uri.AbsoluteUri,
                        FileName = EventBlob.Uri.Segments.Last()
                    });

                }
            }
            return PrivateBlobItemList;
        }
        // Gets the Blob Image of the Private Event asked
        public static async Task<OnlineImage> GetSinglePrivateBlob(Guid eventId)
        {
            //Ensure That Container Exists
            await privateblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);
            BlobContinuationToken continuationToken = null;

            //Set 1 by 1 Image Properties of the current Event Asked
            OnlineImage PrivateBlobItem = new OnlineImage();

            if (privateblobContainer != null)
            {
                BlobResultSegment PrivateResult = await privateblobContainer.ListBlobsSegmentedAsync(eventId.ToString(), continuationToken);
                if(PrivateResult != null)
                {
                    IListBlobItem PrivateLast = PrivateResult.Results.First();
                    PrivateBlobItem.ImageURL = PrivateLast.Uri.AbsoluteUri;
                    PrivateBlobItem.FileName = PrivateLast.Uri.Segments.Last();
                }
                else
                {
                    BlobResultSegment PrivateResult2 = await privateblobContainer.ListBlobsSegmentedAsync("EventPic_Default", continuationToken);
                    if(PrivateResult2 != null)
                    {
                        IListBlobItem PrivateLast2 = PrivateResult2.Results.First();
                        PrivateBlobItem.ImageURL = PrivateLast2.Uri.AbsoluteUri;
                        PrivateBlobItem.FileName = PrivateLast2.Uri.Segments.Last();
                    }
                }
            }
            return PrivateBlobItem;
        }
        //Upload Event on Azure Container
        public static async Task<string> UploadPrivateBlob(Stream file, string extension, Guid eventId, string prevURL)
        {

            //Ensure That Container Exists
            await privateblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            await DeletePrivateBlob(extension, eventId);

            //UPLOAD NEW VERSION
            int version = 0;
            if (privateblobContainer != null)
            {
                //Split Filename
                if (prevURL != null)
                {
                    try
                    {
                        try
                        {
                            prevURL = prevURL.Replace(AppSettings.StorageUrlPrivate, string.Empty).Split('.').First().Split('_').Last();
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
                CloudBlockBlob blockBlob = privateblobContainer.GetBlockBlobReference(fileName);

                //Upload the file to Azure Cloud
                await blockBlob.UploadFromStreamAsync(file);

                return blockBlob.Uri.AbsoluteUri;
            }
            return string.Empty;
        }

        // Deletes The First Existing Version Of The Event Image inside Private Events Storage
        public static async Task<bool> DeletePrivateBlob(string extension, Guid eventId)
        {
            BlobContinuationToken continuationToken = null;
            //Ensure That Container Exists
            await privateblobContainer.CreateIfNotExistsAsync(BlobContainerPublicAccessType.Blob, null, null);

            if (privateblobContainer != null)
            {
                //Delete Possibly Existing Versions inside Azure
                //look for the existing versions
                BlobResultSegment result = await privateblobContainer.ListBlobsSegmentedAsync(eventId.ToString(), continuationToken);
                if (result != null)
                {
                    if (result.Results != null)
                    {
                        if (result.Results.Count() > 0)
                        {
                            try
                            {
                                string name = result.Results.First().Uri.Segments.Last();
                                CloudBlockBlob eventblob = privateblobContainer.GetBlockBlobReference(name);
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
