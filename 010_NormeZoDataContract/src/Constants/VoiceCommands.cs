/*
 * Groups spoken command words and phrases as string constants, nested by area: acquisition
 * options, x-ray series, intra-oral photos, series frame navigation, views, image adjustments and
 * a clearvu toggle. The top-level verbs are single words, while most nested options are multi-word
 * phrases.
 */
namespace NormeZo.DataContract.Constants
{
    public static class VoiceCommands
    {
        public const string acquireCmd = "acquire";
        public const string toCmd = "to";
        public const string showCmd = "show";
        public const string addCmd = "add";
        public const string hideCmd = "hide";
        public const string openCmd = "open";
        public const string closeCmd = "close";
        /// <summary>
        /// This is a static field, not a const, so it can't appear in switch cases or attributes,
        /// and code may reassign it. The interpolated string has no holes, so its value is plain
        /// "tooth".
        /// </summary>
        public static string tooth = $"tooth";
        public static class AcquireOptions
        {
            public const string xray = "x-ray";
            public const string cancel = "cancel";
            public const string fmx = "fmx";
            public const string pan = "pan";
            public const string ceph = "ceph";
            public const string intraoral = "intra-oral";
            public const string carivu = "carivu";
        }
        public static class AcquireXrayOptions
        {
            /// <summary>
            /// These phrases differ from the workflow strings AcquireImageRequest puts in
            /// Parameters ("horizontal bitewing series" against "bitewing horizontal"). Passed to
            /// SetWorkflow unchanged, they would yield None.
            /// </summary>
            public const string horizontal = "horizontal bitewing series";
            public const string vertical = "vertical bitewing series";
            public const string fullmouth = "full mouth series";

            public const string series = "series";
            public const string device = "device";
        }
        public static class AcquireIntraOralOptions
        {
            public const string photo = "photo";
        }
        public static class AcquireWorkflowOptions
        {
            public const string nextseriesframeCmd = "nextseriesframe";
            public const string previousseriesframeCmd = "previousseriesframe";
        }

        public static class ViewOptions
        {
            /// <summary>
            /// Field names here differ from their values; all, for instance, holds "overview".
            /// </summary>
            public const string all = "overview";
            public const string ior = "intra-oral x-rays";
            public const string eor = "extra-oral x-rays";
            public const string iop = "intra-oral photos";
            public const string eop = "extra-oral photos";
        }

        public static class ImageAdjustments
        {
            public const string brighter = "image brighter";
            public const string darker = "image darker";
            public const string contrast_more = "image contrast more";
            public const string contrast_less = "image contrast less";
            public const string reset = "image reset";
        }

        public static class ClearVuOptions
        {
            public const string On = "clearvu on";
            public const string Off = "clearvu off";
        }
    }
}
