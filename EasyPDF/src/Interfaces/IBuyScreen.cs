/*
 * Lists what a purchase screen supplies: a telemetry name, an ad URI, button text, brushes for the
 * normal, hover and pressed button states, and a target URL.
 */
using System;
using System.Windows.Media;

namespace EasyPDF.Interfaces
{
    public interface IBuyScreen
    {
        string ProductTelemetryName { get; }

        Uri FullAdUri { get; }

        string BuyButtonText { get; }

        Brush BuyButtonBackgroundNormalBrush { get; }

        Brush BuyButtonBackgroundHoverBrush { get; }

        Brush BuyButtonBackgroundPressedBrush { get; }

        string TargetUrl { get; }
    }
}
