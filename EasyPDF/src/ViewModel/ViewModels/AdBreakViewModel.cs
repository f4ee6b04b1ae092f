using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Threading;
using AlbeLix.ViewModels;
using EasyPDF.Interfaces;

namespace EasyPDF.ViewModel.ViewModels
{
    /// <summary>
    /// Shows the advertisements of the app's resources one after another. Each ad is a
    /// <see cref="BuyScreenViewModel"/> built from a themed resource set "*.Ads.Name.{0}", found by
    /// its "FullAdUri" key.
    /// </summary>
    public class AdBreakViewModel : BaseViewModel
    {
        private static readonly TimeSpan RotationInterval = TimeSpan.FromSeconds(30);
        private static readonly Regex AdUriKeyPattern = new Regex(@"^(.+\.Ads\.[^\.]+\.)FullAdUri$");

        private readonly List<IBuyScreen> _ads;
        private readonly DispatcherTimer _rotationTimer;
        private int _currentIndex;
        private IBuyScreen _currentAd;

        public IBuyScreen CurrentAd
        {
            get { return _currentAd; }
            private set { SetProperty(ref _currentAd, value); }
        }

        public AdBreakViewModel()
        {
            _ads = FindAdResourceNames(Application.Current.Resources)
                .Distinct()
                .Select(baseResourceName => (IBuyScreen)new BuyScreenViewModel(baseResourceName))
                .ToList();

            _rotationTimer = new DispatcherTimer { Interval = RotationInterval };
            _rotationTimer.Tick += (s, e) => ShowNextAd();
        }

        /// <summary>
        /// Shows the first ad and, when there are more, switches to the next one on every tick.
        /// </summary>
        public void StartAdRotation()
        {
            if (_ads.Count == 0)
                return;

            _currentIndex = 0;
            CurrentAd = _ads[_currentIndex];
            if (_ads.Count > 1)
                _rotationTimer.Start();
        }

        private void ShowNextAd()
        {
            _currentIndex = (_currentIndex + 1) % _ads.Count;
            CurrentAd = _ads[_currentIndex];
        }

        /// <summary>
        /// Base resource names ("X.Ads.Name.{0}") of every ad in the dictionary and its merged
        /// dictionaries.
        /// </summary>
        private static IEnumerable<string> FindAdResourceNames(ResourceDictionary resources)
        {
            foreach (var key in resources.Keys.OfType<string>())
            {
                var match = AdUriKeyPattern.Match(key);
                if (match.Success)
                    yield return match.Groups[1].Value + "{0}";
            }

            foreach (var merged in resources.MergedDictionaries)
            {
                foreach (var name in FindAdResourceNames(merged))
                    yield return name;
            }
        }
    }
}
