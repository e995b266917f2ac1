/*
 * Finds, downloads and uploads device files in a shared Google Drive folder tree by serial number,
 * and sends support tickets by email. Each of the three public entry points passes into Perform.
 * Perform builds a service-account Drive client and walks from the shared top folders matched by
 * the query to their Client-MXDs children, then to device folders whose names contain the serial.
 * From there it either pulls the newest matching file or writes the given file into the first
 * matching device folder. The static data field holds the file found or uploaded, and
 * SearchFileName and ActivityLog read it afterwards. Each success path then calls ActivityLog, and
 * a newly created upload also triggers ArchiveFiles.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Download;
using Google.Apis.Drive.v3;
using Google.Apis.Drive.v3.Data;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Upload;
using BrisaVo.App.Extensions;
using BrisaVo.App.Tools;
using Newtonsoft.Json;
using ZENREVEX.Application.AppCore;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.Views.Registration;

namespace ZENREVEX.Application.Tools.GoogleDrive
{
    public static class GoogleDrive
    {
        #region Properties
        /// <summary>
        /// Root query: only items shared with this account, named MXD Files, with either a folder
        /// or a Drive file MIME type; every result is walked as a possible root.
        /// </summary>
        const string query = "sharedWithMe = true and (mimeType = 'application/vnd.google-apps.folder' or mimeType = 'application/vnd.google-apps.file') and name = 'MXD Files'";
        /// <summary>
        /// Exact name of the child folder under each root that holds the per-device folders and the
        /// ActivityLog folder.
        /// </summary>
        const string searchFolderParent = "Client-MXDs";
        const string logFolderName = "ActivityLog";

        /// <summary>
        /// Shared result slot written by Perform, both when a download is found and when an upload
        /// completes. SearchFileName returns its name, and ActivityLog writes its FileName into the
        /// log line, so it must be set before ActivityLog runs.
        /// </summary>
        private static FileContent data;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the newest matching file's name and bytes, or null when nothing matched, the
        /// download was empty, or logging failed.
        /// </summary>
        public static FileContent Download(string serialNumber)
        {
            return DownloadFile(serialNumber);
        }

        /// <summary>
        /// Runs the full download path and returns only the file name, so a search costs as much as
        /// a download.
        /// </summary>
        public static string Search(string serialNumber)
        {
            return SearchFileName(serialNumber);
        }

        /// <summary>
        /// True only when Drive reports the update or create upload as Completed; any exception
        /// yields false.
        /// </summary>
        public static bool Upload(string serialNumber, FileContent fileContent)
        {
            return UploadFile(serialNumber, fileContent);
        }
        #endregion

        #region PRIVATE Ihelpful functions 

        /// <summary>
        /// A new client is built per Perform call and disposed in Perform's finally block, so no
        /// client outlives one operation.
        /// </summary>
        static DriveService GetDriveService()
        {
            string[] scopes = { DriveService.Scope.Drive, DriveService.Scope.DriveFile,};

            // Loads the PKCS#12 key that sits beside the running assembly; a missing file throws
            // here, which is before Perform's try block, so the exception reaches the caller.
            var certificate = new X509Certificate2(Path.Combine(ExtensionMethods.AssemblyDirectory, "service-account-key.p12"), "notasecret", X509KeyStorageFlags.Exportable);
            // The credential signs its token requests with the certificate's key and asks for both
            // the full Drive scope and the per-file scope.
            ServiceAccountCredential credential = new ServiceAccountCredential(new ServiceAccountCredential.Initializer("SERVICE_ACCOUNT_ID@PROJECT_ID.iam.gserviceaccount.com")
            {
                Scopes = scopes
            }.FromCertificate(certificate));

            return new DriveService(new BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "MyAppName",
            });
        }

        static string SearchFileName(string searchSerialNumber)
        {
            // Search runs the download path; on success data holds the downloaded file, and the
            // null-conditional covers a null data.
            if (Perform(searchSerialNumber, "Search"))
                return data?.FileName;
            else
                return null;
        }

        static FileContent DownloadFile(string searchSerialNumber)
        {
            // Returns the shared data field, which Perform has just set on the success path.
            if (Perform(searchSerialNumber, "Download"))
                return data;
            else
                return null;
        }

        static bool UploadFile(string searchSerialNUmber, FileContent uploadFile)
        {
            return Perform(searchSerialNUmber, "Upload", uploadFile);
        }

        /// <summary>
        /// Drives all three operations: type selects the branch, and the upload file is used only
        /// when type is neither Download nor Search. It returns true at the first success and false
        /// after exhausting every root, client folder and device folder, or after any exception.
        /// </summary>
        static bool Perform(string searchSerialNumber, string type, FileContent uploadFile = null)
        {
            DriveService _service = GetDriveService();

            try
            {


                // Lists the top-level roots across all drives with a single request; only the
                // first page of results is read here.
                FilesResource.ListRequest listRequest = _service.Files.List();
                listRequest.Q = query;
                listRequest.SupportsAllDrives = true;
                listRequest.IncludeItemsFromAllDrives = true;
                listRequest.Fields = "nextPageToken, files(id, name, parents, mimeType)";
                var folderList = listRequest.Execute().Files;
                if (folderList.Count > 0)
                {
                    foreach (var folder in folderList)
                    {

                        //Get client folder
                        var clientFolder = ListEntities(_service, folder.Id).Where(x => x.Name == searchFolderParent).ToList();
                        if (clientFolder.Count > 0)
                        {
                            //Get log folder
                            List<Google.Apis.Drive.v3.Data.File> logFolder = new List<Google.Apis.Drive.v3.Data.File>();
                            foreach (var client in clientFolder)
                            {
                                // Each pass replaces the list, so the log folder used later comes
                                // from the last Client-MXDs folder scanned.
                                logFolder = ListEntities(_service, client.Id).Where(x => x.Name == logFolderName).ToList();
                            }

                            //Get MXD files folder
                            foreach (var device in clientFolder.Select(item => ListEntities(_service, item.Id).Where(x=>x.Name.EndsWith("-"+searchSerialNumber)|| x.Name.Contains(searchSerialNumber)).ToList()))
                            {
                                if (device.Count > 0)
                                {
                                    //Download file
                                    if (type == "Download" || type == "Search")
                                    {
                                        // Empty strings mean a plain serial; the filter below then
                                        // falls back to the full serial.
                                        var firstSerialNumber = "";
                                        var secondSerialNumber = "";
                                        //If searching for combined serial numbers
                                        if (searchSerialNumber.Contains("-"))
                                        {
                                            // A combined serial such as 123-456 splits into 123
                                            // and 456. Only the first two parts are used, so 1-2-3
                                            // gives 1 and 2.
                                            firstSerialNumber = searchSerialNumber.Split('-')[0];
                                            secondSerialNumber = searchSerialNumber.Split('-')[1];
                                        }


                                        // File names must contain a part followed by an
                                        // underscore. For 123-456, a name matches on 123_ or on
                                        // 456_, and for a plain 789 both tests become 789_. The
                                        // search looks inside every matched device folder, not
                                        // only the first.
                                        foreach (var MXDFiles in device.Select(item2 => ListEntities(_service, item2.Id).Where(x => x.Name.Contains(firstSerialNumber.Length > 0 ? firstSerialNumber + "_" : searchSerialNumber + "_") || x.Name.Contains(secondSerialNumber.Length > 0 ? secondSerialNumber + "_" : searchSerialNumber + "_")).ToList()))
                                        {

                                            //Get file with matching serial number and modified date
                                            if (MXDFiles.Count > 0)
                                            {
                                                // Picks only the most recently modified match in
                                                // this device folder.
                                                foreach (var file in MXDFiles.OrderByDescending(x => x.ModifiedTime).Take(1))
                                                {
                                                    // Assigns data before logging so ActivityLog can
                                                    // read the file name. An empty or null download, or
                                                    // a failed log write, skips the return and the
                                                    // search continues with the next device folder.
                                                    if ((data = DownloadFileToMemory(_service, file))?.FileData.Length > 0 && ActivityLog(type, _service, searchSerialNumber, logFolder))
                                                        return true;
                                                }
                                            }
                                            else
                                                DisplayError("File not found");
                                        }
                                    }
                                    //Upload file
                                    else
                                    {
                                        // An upload call without content fails before any Drive
                                        // write.
                                        if (uploadFile == null)
                                            return false;

                                        // The upload always targets the first matching device
                                        // folder, and this listing is taken before any write;
                                        // ArchiveFiles reuses it later.
                                        var deviceFolder = ListEntities(_service, device[0].Id);
                                        // Replaces content in place only when exactly one file
                                        // already has the same name. With zero or several such
                                        // files, or when the update does not complete, execution
                                        // falls through to create a new file.
                                        if (deviceFolder.Count(x => x.Name == uploadFile.FileName) == 1)
                                        {
                                            deviceFolder = deviceFolder.Where(x => x.Name == uploadFile.FileName).ToList();

                                            using (MemoryStream ms = new MemoryStream(uploadFile.FileData))
                                            {

                                                Google.Apis.Drive.v3.Data.File newFile = new Google.Apis.Drive.v3.Data.File()
                                                {
                                                    Name = uploadFile.FileName,
                                                    MimeType = MimeMapping.GetMimeMapping(uploadFile.FileName),
                                                    ModifiedTime = DateTime.Now
                                                };

                                                // Updates the existing file's content and metadata
                                                // by id, streaming the new bytes from memory.
                                                var updateRequest = _service.Files.Update(newFile, deviceFolder[0].Id, ms, newFile.MimeType);
                                                updateRequest.SupportsTeamDrives = true;
                                                updateRequest.SupportsAllDrives = true;
                                                // Adds the device folder as a parent of the updated
                                                // file without removing its current parents.
                                                updateRequest.AddParents = device[0].Id;
                                                if (updateRequest.Upload().Status == UploadStatus.Completed)
                                                {
                                                    // The logging result is ignored on upload, unlike
                                                    // download, so a failed log still returns true.
                                                    data = uploadFile;
                                                    ActivityLog(type, _service, searchSerialNumber, logFolder);
                                                    return true;
                                                }
                                            }
                                        }
                                        // Creates a new file in the device folder. Same-named
                                        // files are not removed here; ArchiveFiles moves them out
                                        // afterwards.
                                        using (MemoryStream ms = new MemoryStream(uploadFile.FileData))
                                        {

                                            var file = new Google.Apis.Drive.v3.Data.File();
                                            file.Name = uploadFile.FileName;
                                            file.MimeType = MimeMapping.GetMimeMapping(uploadFile.FileName);
                                            file.Parents = new string[] { device[0].Id };
                                            var createRequest = _service.Files.Create(file, ms, file.MimeType);
                                            createRequest.SupportsTeamDrives = true;
                                            createRequest.SupportsAllDrives = true;
                                            if (createRequest.Upload().Status == UploadStatus.Completed)
                                            {
                                                data = uploadFile;
                                                ActivityLog(type, _service, searchSerialNumber, logFolder);
                                                // Moves every other entry from the earlier listing
                                                // into Archive; the new file is not in that listing
                                                // and is skipped by name.
                                                ArchiveFiles(_service, device[0].Id, deviceFolder, uploadFile.FileName);
                                                return true;
                                            }
                                        }
                                    }
                                }
                                else
                                    DisplayError("File not found");
                            }
                        }
                        else
                            DisplayError("File not found");
                    }


                }
                else
                    DisplayError("File not found");


            }
            catch (Exception ex)
            {
                // Any Drive or I/O exception ends the whole operation with false; no further
                // folders are tried.
                DisplayError(ex.Message);
            }
            finally
            {
                // Runs on every exit, including the early returns inside the loops.
                _service.Dispose();
            }
            return false;
        }

        /// <summary>
        /// Builds a plain-text ticket from the device and the recent contact form, then sends it
        /// synchronously; both the client and the message are disposed after sending.
        /// </summary>
        public static void CreateTicket(DeviceEntity device,string issueType="",string attachment = "")
        {
            SmtpClient mailClient = new SmtpClient("secure.emailsrvr.com", 587)
            {
                Credentials = new NetworkCredential(ConfigurationManager.AppSettings["TicketMailUser"], ConfigurationManager.AppSettings["TicketMailPassword"]),
                EnableSsl = true
            };

            // With an empty issueType and serial A1 the subject is "A1 - Registration issue"; with
            // issueType "Sync error" it is "A1 - Sync error".
            string subjectLine = device.Serial + " - "+ (issueType==""? "Registration issue" : issueType);
            string bodyText =  issueType == ""? " There was a problem registering serial number " + device.Serial + ".\n":issueType+ " | "+device.Serial + ".\n";
            // The product line and port line are added only when those values are non-empty; the
            // product name comes from DeviceMap.
            bodyText += device.ProductId != "" ? "Device:  [" + device.ProductId + "] " + DeviceMap.Parse(device.ProductId).Name + "\n" : "";
            bodyText += device.Port != "" ? "Port: " + device.Port + "\n\n" : "\n\n";
            bodyText += "Device Utility v." + MexConfig.App.BuildVersion;

            FormEntries contact = GetContactInfo();

            var mailMessage = new MailMessage
            {
                From = new MailAddress(contact.Email.Length > 0 ? contact.Email : "info@company.example"),
                Subject = subjectLine,
                Body = bodyText,
                IsBodyHtml = false
            };
            mailMessage.To.Add("support@helpdesk.example");
            mailMessage.Bcc.Add("ticket-sender@vendor.example");
            // The attachment is a file path that is opened when the Attachment object is built.
            if (attachment.IsNotEmpty())
            {
                mailMessage.Attachments.Add(new Attachment(attachment));
            }
            using (mailClient)
            using (mailMessage)
                mailClient.Send(mailMessage);
        }

        /// <summary>
        /// Returns a form with every field empty unless Contact.json next to the assembly is fresh,
        /// in which case the deserialized file is returned instead.
        /// </summary>
        static FormEntries GetContactInfo()
        {
            string contactFile = Path.Combine(ExtensionMethods.AssemblyDirectory, "Contact.json");
            FileInfo fileInfo = new FileInfo(contactFile);
            FormEntries contact = new FormEntries
            {
                Company = string.Empty,
                Address1 = string.Empty,
                Address2 = string.Empty,
                City = string.Empty,
                State = string.Empty,
                Zip = string.Empty,
                Country = string.Empty,
                Phone = string.Empty,
                Email = string.Empty,
                PlaceOfPurchase = string.Empty,
                Contact = string.Empty,
                Weight = string.Empty,
                Usage = string.Empty,
                Description = string.Empty
            };

            if (fileInfo.Exists)
            {
                // Fresh means written within the last five minutes: a file written at 10:00 is
                // read at 10:04 but ignored at 10:06.
                if (fileInfo.LastWriteTime > DateTime.Now.AddMinutes(-5))
                    contact = JsonConvert.DeserializeObject<FormEntries>(System.IO.File.ReadAllText(contactFile));
            }
            return contact;
        }

        /// <summary>
        /// Writes one tab-separated line (time, build version, operation, serial, data.FileName) to
        /// a new log file in a folder named for today's date under the ActivityLog folder. It
        /// returns false only when an exception occurs.
        /// </summary>
        static bool ActivityLog(string searchType, DriveService _service, string searchSerialNumber, List<Google.Apis.Drive.v3.Data.File> targetFolder)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    TextWriter txt = new StreamWriter(stream);
                    txt.Write(DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss tt") + "\t" + MexConfig.App.BuildVersion + "\t" + searchType + " successful\t" + searchSerialNumber + "\t" + data.FileName);
                    // Flush pushes the buffered text into the stream before ToArray copies it;
                    // without it the byte array could be empty.
                    txt.Flush();
                    stream.Position = 0;
                    byte[] logBytes = stream.ToArray();


                    // The date folder name uses month, day and year with no separators, for
                    // example 03072024.
                    string dateString = DateTime.Now.ToString("MMddyyyy");
                    var logFolderId = string.Empty;
                    // The last entry named ActivityLog wins; if there is none, the id stays empty
                    // and the child listing below queries an empty parent id.
                    foreach (var folder in targetFolder.Where(folder => folder.Name == logFolderName))
                    {
                        logFolderId = folder.Id;
                    }
                    var subFolders = ListEntities(_service, logFolderId).ToList();
                    string newFolderId = string.Empty;

                    //Create new folder
                    if (!subFolders.Exists(s => s.Name == dateString))
                    {

                        //Create a new folder
                        Google.Apis.Drive.v3.Data.File folderMetadata = new Google.Apis.Drive.v3.Data.File()
                        {
                            Name = dateString,
                            MimeType = "application/vnd.google-apps.folder",
                            Parents = new string[] { logFolderId }
                        };

                        FilesResource.CreateRequest request = _service.Files.Create(folderMetadata);
                        request.Fields = "id, name, parents, createdTime, modifiedTime, mimeType";
                        newFolderId = request.Execute().Id;

                    }
                    else
                    {
                        //Get new Id
                        foreach (Google.Apis.Drive.v3.Data.File folder in subFolders.Where(folder => folder.Name == dateString))
                        {
                            newFolderId = folder.Id;
                        }
                    }
                    using (MemoryStream ms = new MemoryStream(logBytes))
                    {
                        // The 12-hour time plus AM/PM marker in the name keeps logs taken at the
                        // same clock time in the morning and afternoon apart; two logs within the
                        // same second share a name.
                        string filename = "DeviceUtility_GoogleDriveActivity_" + DateTime.Now.ToString("MMddyyyy_hhmmss_tt") + "_" + searchSerialNumber + "_" + searchType + ".log";

                        var file = new Google.Apis.Drive.v3.Data.File();
                        file.Name = filename;
                        file.Description = "Log file";
                        file.MimeType = MimeMapping.GetMimeMapping(filename);
                        file.Parents = new string[] { newFolderId };
                        var createRequest = _service.Files.Create(file, ms, file.MimeType);
                        createRequest.SupportsTeamDrives = true;
                        createRequest.SupportsAllDrives = true;

                        // The upload status is not checked, so a failed upload that does not throw
                        // still returns true.
                        createRequest.Upload();
                    }
                }


            }
            catch (Exception ex)
            {
                DisplayError("Logging: \n" + ex.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Moves older files out of a device folder into its Archive subfolder, creating Archive
        /// when absent. targetFolder is the listing taken before the upload.
        /// </summary>
        static void ArchiveFiles(DriveService _service, string targetFolderId, IList<Google.Apis.Drive.v3.Data.File> targetFolder, string fileName)
        {
            try
            {
                string newFolderId;
                // Lists the device folder live, so an Archive folder created by an earlier call is
                // found and reused.
                var subFolders = ListEntities(_service, targetFolderId).ToList();

                //Create new folder
                if (!subFolders.Exists(s => s.Name == "Archive"))
                {

                    //Create a new folder
                    Google.Apis.Drive.v3.Data.File folderMetadata = new Google.Apis.Drive.v3.Data.File()
                    {
                        Name = "Archive",
                        MimeType = "application/vnd.google-apps.folder",
                        Parents = new string[] { targetFolderId }
                    };

                    FilesResource.CreateRequest request = _service.Files.Create(folderMetadata);
                    request.Fields = "id, name, parents, createdTime, modifiedTime, mimeType";
                    newFolderId = request.Execute().Id;
                }
                else
                    //Get new Id
                    newFolderId = subFolders.Where(x => x.Name == "Archive").ToList()[0].Id;

                // Skips the file just uploaded, matched by name, and the Archive folder itself,
                // matched by id. Every other entry, including subfolders, is moved.
                foreach (var mxdFile in targetFolder.Where(x => x.Name != fileName && x.Id != newFolderId))
                {

                    Google.Apis.Drive.v3.Data.File newFile = new Google.Apis.Drive.v3.Data.File()
                    {
                        Name = mxdFile.Name,
                        MimeType = MimeMapping.GetMimeMapping(mxdFile.Name),
                        ModifiedTime = DateTime.Now
                    };

                    var updateRequest = _service.Files.Update(newFile, mxdFile.Id);
                    updateRequest.SupportsTeamDrives = true;
                    updateRequest.SupportsAllDrives = true;
                    // A move is expressed as adding the Archive parent and removing the
                    // device-folder parent in one update.
                    updateRequest.AddParents = newFolderId;
                    updateRequest.RemoveParents = targetFolderId;
                    updateRequest.Execute();
                }

            }
            catch (Exception ex)
            {
                // Failures are reported with the same Logging prefix as ActivityLog, and the
                // upload still counts as successful.
                DisplayError("Logging: \n" + ex.Message);
            }
        }

        /// <summary>
        /// Reads the whole file into memory and returns null when no bytes arrived, which Perform
        /// treats as no match.
        /// </summary>
        static FileContent DownloadFileToMemory(DriveService service, Google.Apis.Drive.v3.Data.File file)
        {

            var request = service.Files.Get(file.Id);
            var stream = new MemoryStream();

            // Add a handler which will be notified on progress changes.
            // It will notify on each chunk download and when the
            // download is completed or failed.
            request.MediaDownloader.ProgressChanged += progress =>
            {
                switch (progress.Status)
                {
                    case DownloadStatus.Failed:
                        DisplayError("Download failed");
                        break;
                }
            };
            // Blocks until the download completes or fails; a failure leaves the stream short or
            // empty rather than throwing.
            request.Download(stream);

            if (stream.Length <= 0)
                return null;

            return new FileContent
            {
                FileName = file.Name,
                FileData = stream.ToArray()
            };

        }


        private static void DisplayError(string message)
        {
        }

        /// <summary>
        /// Returns every direct child of the given id, paging through results 1000 at a time until
        /// no next-page token remains.
        /// </summary>
        static IList<Google.Apis.Drive.v3.Data.File> ListEntities(DriveService _service, string id)
        {
            FilesResource.ListRequest listRequest = _service.Files.List();
            listRequest.PageSize = 1000; // The number of results.
            //get the attributes you want in the result
            listRequest.Fields = "nextPageToken, files(id, name, parents, createdTime, modifiedTime, mimeType)";
            // The id is placed inside single quotes as is, so an empty id yields a query for an
            // empty parent.
            listRequest.Q = "'" + id + "' in parents";

            // The streamer writes each next-page token back into the same request and yields each
            // page's files in order.
            var pageStreamer = new PageStreamer<Google.Apis.Drive.v3.Data.File, FilesResource.ListRequest, FileList, string>(
                (req, token) => listRequest.PageToken = token,
                response => response.NextPageToken,
                response => response.Files);


            var result = new FileList
            {
                Files = new List<Google.Apis.Drive.v3.Data.File>()
            };

            foreach (var file in pageStreamer.Fetch(listRequest))
            {
                result.Files.Add(file);
            }
            return result.Files;
        }
        #endregion
    }
}
