/*
 * Builds a new FrameworkPropertyMetadata from any PropertyMetadata, so a caller can, for example,
 * swap one callback without editing the source instance. For FrameworkPropertyMetadata sources,
 * ExtractFlags turns the boolean layout and binding properties back into an options value. That
 * value is passed with the default value, callbacks, animation flag and update trigger. For other
 * sources only the default value and callbacks carry over, plus IsAnimationProhibited when the
 * source is a UIPropertyMetadata.
 */
using System.Windows;

namespace EasyPDF.Helpers
{
    public static class FrameworkPropertyMetaDataExtensions
    {
        /// <summary>
        /// Creates an loss-free CLONE! of the currently set <see cref="FrameworkPropertyMetadata"/> flags settings and
        /// animation flag extracted from a <see cref="PropertyMetadata"/> object and converted to
        /// <see cref="FrameworkPropertyMetadata"/>. Use this e.g. to modify just the <see cref="PropertyMetadata.PropertyChangedCallback"/>
        /// of an <see cref="DependencyProperty"/>.
        /// </summary>
        /// <param name="metadata">source metadata</param>
        /// <returns>cloned <see cref="FrameworkPropertyMetadata"/> object</returns>
        public static FrameworkPropertyMetadata CloneFrameworkPropertyMetadata(this PropertyMetadata metadata)
        {
            // Stays None for sources that are not FrameworkPropertyMetadata.
            FrameworkPropertyMetadataOptions flags = FrameworkPropertyMetadataOptions.None;
            FrameworkPropertyMetadata frameworkPropertyMetadata = null;
            var sourceFrameworkPropertyMetadata = metadata as FrameworkPropertyMetadata;
            if (sourceFrameworkPropertyMetadata != null)
            {
                flags = ExtractFlags(sourceFrameworkPropertyMetadata);
                frameworkPropertyMetadata = new FrameworkPropertyMetadata(
                    sourceFrameworkPropertyMetadata.DefaultValue,
                    flags,
                    sourceFrameworkPropertyMetadata.PropertyChangedCallback,
                    sourceFrameworkPropertyMetadata.CoerceValueCallback,
                    sourceFrameworkPropertyMetadata.IsAnimationProhibited,
                    sourceFrameworkPropertyMetadata.DefaultUpdateSourceTrigger);
            }
            else
            {
                // Plain PropertyMetadata has no framework flags, so this three-argument
                // constructor leaves all options at their defaults.
                frameworkPropertyMetadata = new FrameworkPropertyMetadata(
                    metadata.DefaultValue,
                    metadata.PropertyChangedCallback,
                    metadata.CoerceValueCallback);

                // FrameworkPropertyMetadata derives from UIPropertyMetadata, so only non-framework
                // UI metadata reaches this branch.
                var uiPropertyMetadata = metadata as System.Windows.UIPropertyMetadata;
                if (uiPropertyMetadata != null)
                {
                    // This is set after construction because the three-argument constructor has no
                    // parameter for it.
                    frameworkPropertyMetadata.IsAnimationProhibited = uiPropertyMetadata.IsAnimationProhibited;
                }
            }

            return frameworkPropertyMetadata;
        }

        /// <summary>
        /// Reads eleven boolean properties and ORs each one that is true into its matching option.
        /// Example: AffectsMeasure and Inherits true gives AffectsMeasure | Inherits.
        /// </summary>
        private static FrameworkPropertyMetadataOptions ExtractFlags(FrameworkPropertyMetadata sourceMetadata)
        {
            FrameworkPropertyMetadataOptions flags = FrameworkPropertyMetadataOptions.None;
            if (sourceMetadata.AffectsArrange)
            {
                flags |= FrameworkPropertyMetadataOptions.AffectsArrange;
            }
            if (sourceMetadata.AffectsMeasure)
            {
                flags |= FrameworkPropertyMetadataOptions.AffectsMeasure;
            }
            if (sourceMetadata.AffectsParentArrange)
            {
                flags |= FrameworkPropertyMetadataOptions.AffectsParentArrange;
            }
            if (sourceMetadata.AffectsParentMeasure)
            {
                flags |= FrameworkPropertyMetadataOptions.AffectsParentMeasure;
            }
            if (sourceMetadata.AffectsRender)
            {
                flags |= FrameworkPropertyMetadataOptions.AffectsRender;
            }
            if (sourceMetadata.BindsTwoWayByDefault)
            {
                flags |= FrameworkPropertyMetadataOptions.BindsTwoWayByDefault;
            }
            if (sourceMetadata.Inherits)
            {
                flags |= FrameworkPropertyMetadataOptions.Inherits;
            }
            if (sourceMetadata.Journal)
            {
                flags |= FrameworkPropertyMetadataOptions.Journal;
            }
            // The property is IsNotDataBindable, but the matching option is named NotDataBindable.
            if (sourceMetadata.IsNotDataBindable)
            {
                flags |= FrameworkPropertyMetadataOptions.NotDataBindable;
            }
            if (sourceMetadata.OverridesInheritanceBehavior)
            {
                flags |= FrameworkPropertyMetadataOptions.OverridesInheritanceBehavior;
            }
            if (sourceMetadata.SubPropertiesDoNotAffectRender)
            {
                flags |= FrameworkPropertyMetadataOptions.SubPropertiesDoNotAffectRender;
            }
            // With every property false, the result remains None.
            return flags;
        }
    }
}
