/*
 * Backs a buy dialog whose image URI, button text, target URL and button color are application
 * resources, each found by putting a key into the base resource name with string.Format. The
 * constructor does several things in turn: it derives the telemetry name from the base name,
 * builds the fixed button brushes, subscribes to language changes and loads the language-dependent
 * values. UpdateLanguage repeats those lookups on every LanguageChanged. Both commands report only
 * through ButtonClicked, with OK for buy and Cancel for close. The optional constructor arguments
 * override the resource-based texts and URL.
 */
using EasyPDF.Helpers;
using EasyPDF.Interfaces;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using AlbeLix.Commands;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using AlbeLix.ViewModels;
using AbDefault;
using AbLanguage.Model;
using System.Text.RegularExpressions;

namespace EasyPDF.ViewModel.ViewModels
{
    internal class BuyScreenViewModel : BaseViewModel, IBuyScreen, IAbMessageBoxResultCommand
    {
        /// <summary>
        /// Used as a composite format string: each lookup replaces its placeholder with a key such
        /// as "FullAdUri" or "BuyButton.Text".
        /// </summary>
        private readonly string _baseResourceName;

        // optional overrides for when we want to use a resource that has a generic base resource name
        private readonly string _targetUrlOverride;
        private readonly string _buyButtonTextOverride;

        private Uri _fullAdUri;
        private string _buyButtonText;
        private string _targetUrl;

        public event ButtonClicked ButtonClicked;

        public ICommand BuyCommand { get; }
        public ICommand CloseCommand { get; }

        public BuyScreenViewModel(string baseResourceName, string targetUrl = null, string message = null, string title = null, string buyButtonText = null)
        {
            _baseResourceName = baseResourceName;
            
            // Example: for a base name of "X.Ads.Foo.{0}" the group captures "Foo" and the
            // telemetry name becomes "foo". If the pattern does not match, Regex.Match returns a
            // failed match whose group value is an empty string, so the name is empty rather than
            // null.
            var match = Regex.Match(_baseResourceName, @"\.Ads\.([^\.]+)\.");
            var baseName = match?.Groups[1]?.Value;
            this.ProductTelemetryName = baseName?.ToLower();
            _targetUrlOverride = targetUrl;
            _buyButtonTextOverride = buyButtonText;

            Message = message;
            Title = title;

            BuyCommand = new RelayCommand(_ =>
                ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK))
            );
            CloseCommand = new RelayCommand(_ =>
                ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel))
            );

            // FindResource throws when the key is missing, and the cast requires a Color resource.
            // The hover and pressed brushes are both derived from this one color with ModifyHSVA,
            // so each ad needs only a single color resource.
            var baseColor = (Color) Application.Current.FindResource(string.Format(baseResourceName, "BuyButton.BaseColor"));
            BuyButtonBackgroundNormalBrush = new SolidColorBrush(baseColor);
            BuyButtonBackgroundHoverBrush = new SolidColorBrush(baseColor.ModifyHSVA(0, 1, .9, 1));
            BuyButtonBackgroundPressedBrush = new SolidColorBrush(baseColor.ModifyHSVA(0, 1.1, .9, 1));
            CloseButtonBrush = new SolidColorBrush(baseColor);

            // The subscription is made before the first UpdateLanguage call, so the values loaded
            // here are later reloaded for each new language.
            AbDefault.AbstractApplication.Language.LanguageChanged += OnLanguageChanged;
            UpdateLanguage();
        }

        private void UpdateLanguage()
        {
            // SetProperty gets the property name explicitly because the backing field and the
            // exposed getter differ, which keeps bindings refreshed after a language switch.
            SetProperty(ref _fullAdUri, (Uri) Application.Current.FindResource(string.Format(_baseResourceName, "FullAdUri")), nameof(FullAdUri));
            // Text and URL resources are looked up only when the matching override is null or
            // empty; otherwise the getters return the override.
            if (string.IsNullOrEmpty(_buyButtonTextOverride))
                SetProperty(ref _buyButtonText, (string) Application.Current.FindResource(string.Format(_baseResourceName, "BuyButton.Text")), nameof(BuyButtonText));
            if (string.IsNullOrEmpty(_targetUrlOverride))
                SetProperty(ref _targetUrl, (string) Application.Current.FindResource(string.Format(_baseResourceName, "TargetUrl")), nameof(TargetUrl));
        }

        private void OnLanguageChanged(LanguageMeta newLanguage)
        {
            UpdateLanguage();
        }

        public string ProductTelemetryName { get; }
        public Uri FullAdUri => _fullAdUri;

        /// <summary>
        /// Returns the override whenever it is not null; otherwise it returns the resource text
        /// loaded by UpdateLanguage.
        /// </summary>
        public string BuyButtonText => _buyButtonTextOverride ?? _buyButtonText;

        public Brush BuyButtonBackgroundNormalBrush { get; }
        public Brush BuyButtonBackgroundHoverBrush { get; }
        public Brush BuyButtonBackgroundPressedBrush { get; }

        public Brush CloseButtonBrush { get; }

        public string TargetUrl => _targetUrlOverride ?? _targetUrl;
        public string Title { get; }
        public string Message { get; }
    }
}
