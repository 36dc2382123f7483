/*
 * Holds the items of a ribbon gallery as a list and answers per-index queries for id, label, image
 * file and action. Each query falls back to an empty string, or null for the action, when the
 * index is outside the list, rather than throwing.
 */
using System.Collections.Generic;

namespace RalraTor.OrgChart.Visio.Ribbon
{
    public class GalleryDataSet : List<GalleryData>
    {

        public string GetId(int index)
        {
            GalleryData data = _getItem(index);
            if (data == null) return string.Empty;

            return data.Id;
        }

        public string GetLabel(int index)
        {
            GalleryData data = _getItem(index);
            if (data == null) return string.Empty;

            return data.Label;
        }

        public string GetImageFilename(int index)
        {
            GalleryData data = _getItem(index);
            if (data == null) return string.Empty;

            return data.ImageFilename;
        }

        public System.Delegate GetAction(int index)
        {
            GalleryData data = _getItem(index);
            if (data == null) return null;

            return data.Action;
        }

        /// <summary>
        /// Shared bounds check for every getter: an empty list, or an index below zero or at Count
        /// or beyond, yields null, which each getter turns into its own default.
        /// </summary>
        private GalleryData _getItem(int index)
        {
            if (Count == 0) return null;
            if (index < 0 || index >= Count) return null;
            return this[index];
        }

    }

    public class GalleryData
    {

        public string Id { get; set; }
        public string Label { get; set; }
        public string ImageFilename { get; set; }
        public System.Delegate Action { get; set; }

        /// <summary>
        /// The action parameter is an Action and is stored in the wider Delegate property.
        /// </summary>
        public GalleryData(string id, string label, string imageFilename, System.Action action)
        {
            Id = id;
            Label = label;
            ImageFilename = imageFilename;
            Action = action;
        }
    }
}
