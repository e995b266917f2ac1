/*
 * Manages the video file that goes with a session. A video whose path starts with the configured
 * Temp folder counts as unsaved. Saving moves such a video next to the session file, and the
 * cleanup methods delete temporary videos for one session or for every session on a shelf. Lookup
 * by session path tries .avi first, then .mp4.
 */
using BrisaVo.App.Logs;
using BrisaVo.App.Models;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.AppCore.Models;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.AppCore.Tools;
using System;
using System.IO;
using BrisaVo.App.Extensions;

namespace ZENREVEX.Application.AppCore.Files
{
    public class VideoFile
    {
        private readonly ILogger _logger;
        private readonly IErrorDialog _errorDialog;

        public VideoFile(ILogger logger, IErrorDialog errorDialog)
        {
            _logger = logger;
            _errorDialog = errorDialog;
        }

        public void CleanAllUnsavedFiles(ISessionShelf shelf)
        {
            var sessions = shelf.Get();
            sessions.ForEach(CleanUnsavedFiles);
        }

        public void CleanUnsavedFiles(ISession session)
        {
            var path = session.PathToVideo;
            // Nothing is deleted when the session has no video path or the video already lies
            // outside Temp.
            if (path.IsEmpty() || isFileSaved(path))
            {
                return;
            }

            DeleteFile(path);
        }

        public void SaveVideo(ISession session, string filePath)
        {
            if (session.PathToVideo.IsEmpty() || !File.Exists(session.PathToVideo))
            {
                return;
            }

            try
            {
                var oldPath = session.PathToVideo;
                // A video outside Temp counts as already saved and is neither copied nor moved.
                if (isFileSaved(oldPath))
                {
                    return;
                }

                var newPath = GetVideoFilePath(filePath);
                // Copies first and then deletes. The session points at the new path before the
                // temporary file is removed, so a failed delete still leaves it on the saved copy.
                // Any failure becomes a warning dialog instead of an exception.
                File.Copy(oldPath, newPath, true);
                session.PathToVideo = newPath;

                File.Delete(oldPath);
            }
            catch (Exception exception)
            {
                _errorDialog.Warning(exception, "There is a problem saving the video associated with the session!");
            }
        }

        /// <summary>
        /// The target always gets .avi, whatever extension the temporary file had.
        /// </summary>
        public static string GetVideoFilePath(string sessionPath)
        {
            // Default extension
            return sessionPath + ".avi";
        }

        public static string FindVideoFileByPath(string sessionPath)
        {
            var videoFile = sessionPath + ".avi";
            if (File.Exists(videoFile))
            {
                return videoFile;
            }

            videoFile = sessionPath + ".mp4";
            if (File.Exists(videoFile))
            {
                return videoFile;
            }

            return null;
        }

        private bool isFileSaved(string path)
        {
            // A null path counts as saved: ?. yields null, ?? turns it into false, and the
            // negation makes it true.
            return !(path?.StartsWith(MexConfig.Folder.Temp) ?? false);
        }

        private void DeleteFile(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            try
            {
                File.Delete(path);
            }
            catch (Exception ex)
            {
                // Delete errors are only logged, so cleaning the other sessions on a shelf
                // continues.
                _logger.Error(ex);
            }
        }
    }
}
