/*
 * Describes the user's signature in one of three forms (freehand strokes, text or an image) and
 * checks that the fields its form needs are filled.
 */
using System;
using System.Collections.Generic;
using EasyPDF.Model.Enums;

namespace EasyPDF.Model
{
    public class SignatureSettings : ICloneable
    {
        public SignatureType Type { get; set; }
        public string StrokesFile { get; set; }
        public string Color { get; set; }
        public IEnumerable<string> LastUsedColors { get; set; }
        public string Text { get; set; }
        public string FontName { get; set; }
        public Uri ImageUri { get; set; }

        /// <summary>
        /// Text must hold non-whitespace, while the other strings only need to be non-empty; an
        /// unknown Type is never valid.
        /// </summary>
        public bool IsValid()
        {
            switch (Type)
            {
                case SignatureType.Freehand: return !string.IsNullOrEmpty(StrokesFile) && !string.IsNullOrEmpty(Color);
                case SignatureType.Text: return !string.IsNullOrWhiteSpace(Text) && !string.IsNullOrEmpty(Color) && !string.IsNullOrEmpty(FontName);
                case SignatureType.Image: return ImageUri != null;
                default: return false;
            }
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the same LastUsedColors sequence and
        /// ImageUri instance.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
