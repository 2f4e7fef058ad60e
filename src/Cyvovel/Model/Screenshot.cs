/*
 * A captured screenshot's file path, identifiers and optional in-memory Bitmap, made to travel
 * through a group-aware blocking queue from WeltaRa.Utils.Concurrency. The parameterless
 * constructor leaves every field null, and getGroupId returns the same value as ScreenshotGroupId.
 */
using WeltaRa.Utils.Concurrency;

namespace Cyvovel.Model
{
    public class Screenshot : IGroupBlockingQueueItem
    {
        private string _path;
        private string _screenshotId;
        private string _screenshotGroupId;
        private string _uid;

        public Screenshot()
        {
        }

        public Screenshot(string path, string screenshotId, string screenshotGroupId, string uid)
        {
            _path = path;
            _screenshotId = screenshotId;
            _screenshotGroupId = screenshotGroupId;
            _uid = uid;
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string ScreenshotId
        {
            get { return _screenshotId; }
            set { _screenshotId = value; }
        }

        public string ScreenshotGroupId
        {
            get { return _screenshotGroupId; }
            set { _screenshotGroupId = value; }
        }

        public string Uid
        {
            get { return _uid; }
            set { _uid = value; }
        }

        public System.Drawing.Bitmap Bitmap { get; set; }

        /// <summary>
        /// Returns only the screenshot ID, which is null on a default-constructed instance.
        /// </summary>
        public override string ToString()
        {
            return ScreenshotId;
        }

        public string getGroupId()
        {
            return _screenshotGroupId;
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy: the immutable strings are shared without effect,
        /// but both copies refer to the same Bitmap object, so disposing it through one disposes it
        /// for the other.
        /// </summary>
        public Screenshot Clone()
        {
            return MemberwiseClone() as Screenshot;
        }
    }
}
