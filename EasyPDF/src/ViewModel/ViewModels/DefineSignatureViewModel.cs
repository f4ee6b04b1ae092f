/*
 * Holds the editable copy of the signature definition shown by the define-signature dialog.
 * LoadFromSettings fills every property from the stored SignatureSettings and the strokes file.
 * Confirm writes them into a cloned SignatureSettings, saves strokes and settings, and raises
 * ButtonClicked with OK; Cancel reloads the stored values and raises Cancel. The command manager
 * re-queries the commands' predicates, so OK becomes available as soon as the chosen type is
 * complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using AlbeLix.Commands;
using AlbeLix.ViewModels;
using AbGui.Controls.Dialogs.AbMessageBox.Interfaces;
using EasyPDF.Helpers;
using EasyPDF.Model;
using EasyPDF.Model.Enums;
using EasyPDF.Services;
using Microsoft.Win32;

namespace EasyPDF.ViewModel.ViewModels
{
    /// <summary>
    /// Dialog model for defining the signature: freehand strokes, a text in a font or an image,
    /// and the colour. OK stores the definition in the app settings; Cancel brings back the stored
    /// one. Both are reported through ButtonClicked for the message box host.
    /// </summary>
    public class DefineSignatureViewModel
        : BaseViewModel,
          IAbMessageBoxResultCommand
    {
        /// <summary>
        /// Relative, so the strokes file lives in the signature folder of the app's local data.
        /// </summary>
        private const string StrokesFileName = "signature.isf";

        /// <summary>
        /// Confirm keeps at most this many last used colours, and the oldest falls off.
        /// </summary>
        private const int MaxLastUsedColors = 5;

        private readonly AppSettings _appSettings;
        private readonly SignatureStrokesFileManager _strokesFileManager;
        /// <summary>
        /// Kept as an int because the view's selector binds an index; the Is* properties compare it
        /// to SignatureType values.
        /// </summary>
        private int _selectedTypeIndex;
        private StrokeCollection _strokes;
        private string _text;
        private FontFamily _selectedFont;
        private Uri _imageUri;
        private Color _selectedColor;
        private IEnumerable<Color> _lastUsedColors;

        public event ButtonClicked ButtonClicked;

        /// <summary>
        /// The SignatureType as the index of the view's selector.
        /// </summary>
        public int SelectedTypeIndex
        {
            get { return _selectedTypeIndex; }
            set
            {
                // The three Is* flags derive from the index, so each change notifies them too.
                if (SetProperty(ref _selectedTypeIndex, value))
                {
                    InvokePropertyChanged(nameof(IsFreehand));
                    InvokePropertyChanged(nameof(IsText));
                    InvokePropertyChanged(nameof(IsImage));
                }
            }
        }

        public bool IsFreehand => SelectedTypeIndex == (int)SignatureType.Freehand;

        public bool IsText => SelectedTypeIndex == (int)SignatureType.Text;

        public bool IsImage => SelectedTypeIndex == (int)SignatureType.Image;

        public StrokeCollection Strokes
        {
            get { return _strokes; }
            private set { SetProperty(ref _strokes, value); }
        }

        public string Text
        {
            get { return _text; }
            set { SetProperty(ref _text, value); }
        }

        /// <summary>
        /// System fonts that have an English name, which is the name kept in the settings.
        /// </summary>
        public IList<FontFamily> Fonts { get; }

        public FontFamily SelectedFont
        {
            get { return _selectedFont; }
            set { SetProperty(ref _selectedFont, value); }
        }

        public Uri ImageUri
        {
            get { return _imageUri; }
            private set { SetProperty(ref _imageUri, value); }
        }

        /// <summary>
        /// Strokes already drawn take the new colour too.
        /// </summary>
        public Color SelectedColor
        {
            get { return _selectedColor; }
            set
            {
                if (SetProperty(ref _selectedColor, value))
                {
                    // The existing Stroke objects are recoloured in place; no new collection is
                    // created.
                    foreach (Stroke stroke in Strokes)
                    {
                        stroke.DrawingAttributes.Color = value;
                    }
                }
            }
        }

        public IEnumerable<Color> LastUsedColors
        {
            get { return _lastUsedColors; }
            private set { SetProperty(ref _lastUsedColors, value); }
        }

        public ICommand ChooseImageCommand { get; }

        public ICommand ClearStrokesCommand { get; }

        public ICommand OkCommand { get; }

        public ICommand CancelCommand { get; }

        public DefineSignatureViewModel(AppSettings appSettings, SignatureStrokesFileManager strokesFileManager)
        {
            _appSettings = appSettings;
            _strokesFileManager = strokesFileManager;

            // The list is sorted by the same name that Confirm stores in FontName.
            XmlLanguage english = XmlLanguage.GetLanguage("en-us");
            Fonts = System.Windows.Media.Fonts.SystemFontFamilies
                .Where(f => f.FamilyNames.ContainsKey(english))
                .OrderBy(f => f.GetSerializableFontName())
                .ToList();

            ChooseImageCommand = new RelayCommand(_ => ChooseImage());
            // OK stays disabled until IsDefinitionComplete holds for the selected type; clearing
            // is enabled only while there are strokes.
            ClearStrokesCommand = new RelayCommand(_ => Strokes.Clear(), _ => Strokes.Count > 0);
            OkCommand = new RelayCommand(_ => Confirm(), _ => IsDefinitionComplete());
            CancelCommand = new RelayCommand(_ => Cancel());

            // Runs after Fonts is built, since loading looks the stored font up in it.
            LoadFromSettings();
        }

        private void LoadFromSettings()
        {
            SignatureSettings settings = _appSettings.SignatureSettings;

            // Strokes are set before the colour, which recolours the strokes shown.
            Strokes = string.IsNullOrEmpty(settings.StrokesFile)
                          ? new StrokeCollection()
                          : _strokesFileManager.LoadSignatureStrokesFromFile(settings.StrokesFile) ?? new StrokeCollection();
            SelectedTypeIndex = (int)settings.Type;
            Text = settings.Text;
            SelectedFont = Fonts.GetFontFamilyByName(settings.FontName);
            ImageUri = settings.ImageUri;
            // The stored string is the Color.ToString form that Confirm writes, e.g. "#FF000000"
            // for black, which ColorConverter parses back.
            SelectedColor = (Color)ColorConverter.ConvertFromString(settings.Color);
            // Each last used colour makes the same round trip, kept in stored order.
            LastUsedColors = settings.LastUsedColors.Select(c => (Color)ColorConverter.ConvertFromString(c)).ToList();
        }

        private void ChooseImage()
        {
            var dialog = new OpenFileDialog
                             {
                                 Filter = "Images (*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff)|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.tif;*.tiff",
                             };

            if (dialog.ShowDialog() == true)
            {
                // The dialog returns an absolute path, which Uri turns into a file URI.
                ImageUri = new Uri(dialog.FileName);
            }
        }

        /// <summary>
        /// The chosen type must have what it needs to be drawn.
        /// </summary>
        private bool IsDefinitionComplete()
        {
            // Any index other than Freehand or Text is treated as an image signature.
            switch ((SignatureType)SelectedTypeIndex)
            {
                case SignatureType.Freehand: return Strokes.Count > 0;
                // Example: a Text of "  " fails even with a font chosen, because whitespace counts
                // as empty.
                case SignatureType.Text: return !string.IsNullOrWhiteSpace(Text) && SelectedFont != null;
                default: return ImageUri != null;
            }
        }

        private void Confirm()
        {
            // Changes go into a clone, which replaces the stored SignatureSettings only at the
            // end, so the stored object is not edited piecemeal.
            var settings = (SignatureSettings)_appSettings.SignatureSettings.Clone();
            settings.Type = (SignatureType)SelectedTypeIndex;
            settings.Text = Text;
            // Null when no font is selected.
            settings.FontName = SelectedFont?.GetSerializableFontName();
            settings.ImageUri = ImageUri;
            settings.Color = SelectedColor.ToString();

            if (Strokes.Count > 0)
            {
                // Every confirm overwrites the same file, so there is at most one strokes file.
                _strokesFileManager.SaveSignatureStrokesToFile(Strokes, StrokesFileName);
                settings.StrokesFile = StrokesFileName;
            }
            else
            {
                // Without strokes the reference is cleared, and the next load starts with an empty
                // collection.
                settings.StrokesFile = null;
            }

            // The chosen colour moves to the front of the last used ones.
            LastUsedColors = new[] { SelectedColor }.Concat(LastUsedColors).Distinct().Take(MaxLastUsedColors).ToList();
            // Example with last used Red, Blue, Black, Green, Gray: choosing Blue gives Blue, Red,
            // Black, Green, Gray; choosing Yellow gives Yellow, Red, Blue, Black, Green and drops
            // Gray.
            settings.LastUsedColors = LastUsedColors.Select(c => c.ToString()).ToList();

            _appSettings.SignatureSettings = settings;
            // Saving comes before ButtonClicked, so the settings are stored before the host
            // handles OK.
            _appSettings.Save();

            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.OK));
        }

        private void Cancel()
        {
            // Reloading drops every unconfirmed edit, including strokes drawn since the last load.
            LoadFromSettings();
            ButtonClicked?.Invoke(this, new MessageBoxResultArgs(MessageBoxResult.Cancel));
        }
    }
}
