/*
 * Builds the wizard page where the user picks the folder, file name and currency for a new
 * database file. The constructor lays out the designer controls, then fills the currency drop-down
 * from the specific .NET cultures, putting a preferred list first and looking up a flag image for
 * each entry by its image key. The chosen file lives in newFile, which SetDatabasePath keeps in
 * step with the folder and name text boxes; the browse dialog, the reset method and the name box's
 * Validating handler all go through it, and the error provider marks a name that already exists or
 * cannot be a path. The default location is the last used folder from the settings, or a subfolder
 * of the user's Documents, and the default name is the first free numbered name there. Change
 * handlers are stored in one delegate field that is updated without locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraLayout;
using log4net;
using PriraTor.DomainControls.RepositoryEditors;
using PriraTor.Properties;
using PriraTor.Utils;

/// <summary>
/// The control for the new database wizard page.
/// </summary>
public sealed class NewDatabaseControl : XtraUserControl
{
    /// <summary>
    /// The logger for this class.
    /// </summary>
    private static readonly ILog Logger = LogManager.GetLogger("NewDatabaseControl");

    /// <summary>
    /// The preferred currencies.
    /// </summary>
    private static readonly string[] PreferredCurrencies = { "USD", "EUR", "GBP", "CAD", "CHF", "JPY", "AUD", "HKD", "SEK", "NOK", "HUF" };

    /// <summary>
    /// The names of the flag images, in the order of the image collection.
    /// </summary>
    private static readonly string[] FlagImageNames =
    {
        "flag_afghanistan.png", "flag_albania.png", "flag_algeria.png", "flag_american_samoa.png", "flag_andorra.png",
        "flag_angola.png", "flag_anguilla.png", "flag_antigua_and_barbuda.png", "flag_argentina.png", "flag_armenia.png",
        "flag_aruba.png", "flag_australia.png", "flag_austria.png", "flag_azerbaijan.png", "flag_bahamas.png",
        "flag_bahrain.png", "flag_bangladesh.png", "flag_barbados.png", "flag_belarus.png", "flag_belgium.png",
        "flag_belize.png", "flag_benin.png", "flag_bermuda.png", "flag_bhutan.png", "flag_bolivia.png",
        "flag_bosnia_and_herzegovina.png", "flag_botswana.png", "flag_brazil.png", "flag_british_indian_ocean_territory.png", "flag_british_virgin_islands.png",
        "flag_brunei.png", "flag_bulgaria.png", "flag_burkina_faso.png", "flag_burma.png", "flag_burundi.png",
        "flag_cambodia.png", "flag_cameroon.png", "flag_canada.png", "flag_cape_verde.png", "flag_cayman_islands.png",
        "flag_central_african_republic.png", "flag_chad.png", "flag_chile.png", "flag_china.png", "flag_colombia.png",
        "flag_comoros.png", "flag_congo_democratic_republic.png", "flag_congo_republic.png", "flag_cook_islands.png", "flag_costa_rica.png",
        "flag_cote_divoire.png", "flag_croatia.png", "flag_cuba.png", "flag_cyprus.png", "flag_czech_republic.png",
        "flag_denmark.png", "flag_djibouti.png", "flag_dominica.png", "flag_dominican_republic.png", "flag_east_timor.png",
        "flag_egypt.png", "flag_el_salvador.png", "flag_england.png", "flag_equador.png", "flag_equatorial_guinea.png",
        "flag_eritrea.png", "flag_estonia.png", "flag_ethiopia.png", "flag_eu.png", "flag_falkland_islands.png",
        "flag_faroe_islands.png", "flag_fiji.png", "flag_finland.png", "flag_france.png", "flag_french_polynesia.png",
        "flag_gabon.png", "flag_gambia.png", "flag_generic.png", "flag_georgia.png", "flag_germany.png",
        "flag_ghana.png", "flag_gibraltar.png", "flag_great_britain.png", "flag_greece.png", "flag_greenland.png",
        "flag_grenada.png", "flag_guam.png", "flag_guatemala.png", "flag_guernsey.png", "flag_guinea.png",
        "flag_guinea_bissau.png", "flag_guyana.png", "flag_haiti.png", "flag_honduras.png", "flag_hong_kong.png",
        "flag_hungary.png", "flag_iceland.png", "flag_india.png", "flag_indonesia.png", "flag_iran.png",
        "flag_iraq.png", "flag_ireland.png", "flag_isle_of_man.png", "flag_israel.png", "flag_italy.png",
        "flag_jamaica.png", "flag_japan.png", "flag_jersey.png", "flag_jordan.png", "flag_kazakhstan.png",
        "flag_kenya.png", "flag_kiribati.png", "flag_kuwait.png", "flag_kyrgyzstan.png", "flag_laos.png",
        "flag_latvia.png", "flag_lebanon.png", "flag_lesotho.png", "flag_liberia.png", "flag_libya.png",
        "flag_liechtenstein.png", "flag_lithuania.png", "flag_luxembourg.png", "flag_macau.png", "flag_macedonia.png",
        "flag_madagascar.png", "flag_malawi.png", "flag_malaysia.png", "flag_maledives.png", "flag_mali.png",
        "flag_malta.png", "flag_marshall_islands.png", "flag_martinique.png", "flag_mauretania.png", "flag_mauritius.png",
        "flag_mexico.png", "flag_micronesia.png", "flag_moldova.png", "flag_monaco.png", "flag_mongolia.png",
        "flag_montserrat.png", "flag_morocco.png", "flag_mozambique.png", "flag_namibia.png", "flag_nauru.png",
        "flag_nepal.png", "flag_netherlands.png", "flag_netherlands_antilles.png", "flag_new_zealand.png", "flag_nicaragua.png",
        "flag_niger.png", "flag_nigeria.png", "flag_niue.png", "flag_norfolk_island.png", "flag_north_korea.png",
        "flag_northern_mariana_islands.png", "flag_norway.png", "flag_oman.png", "flag_pakistan.png", "flag_palau.png",
        "flag_panama.png", "flag_papua_new_guinea.png", "flag_paraquay.png", "flag_peru.png", "flag_philippines.png",
        "flag_pitcairn_islands.png", "flag_poland.png", "flag_portugal.png", "flag_puerto_rico.png", "flag_qatar.png",
        "flag_romania.png", "flag_russia.png", "flag_rwanda.png", "flag_saint_helena.png", "flag_saint_kitts_and_nevis.png",
        "flag_saint_lucia.png", "flag_saint_pierre_and_miquelon.png", "flag_saint_vincent_and_the_grenadines.png", "flag_samoa.png", "flag_san_marino.png",
        "flag_sao_tome_and_principe.png", "flag_saudi_arabia.png", "flag_scotland.png", "flag_senegal.png", "flag_serbia_montenegro.png",
        "flag_seychelles.png", "flag_sierra_leone.png", "flag_singapore.png", "flag_slovakia.png", "flag_slovenia.png",
        "flag_solomon_islands.png", "flag_somalia.png", "flag_south_africa.png", "flag_south_georgia.png", "flag_south_korea.png",
        "flag_spain.png", "flag_sri_lanka.png", "flag_sudan.png", "flag_suriname.png", "flag_swaziland.png",
        "flag_sweden.png", "flag_switzerland.png", "flag_syria.png", "flag_taiwan.png", "flag_tajikistan.png",
        "flag_tanzania.png", "flag_thailand.png", "flag_tibet.png", "flag_togo.png", "flag_tonga.png",
        "flag_trinidad_and_tobago.png", "flag_tunisia.png", "flag_turkey.png", "flag_turkmenistan.png", "flag_turks_and_caicos_islands.png",
        "flag_tuvalu.png", "flag_uganda.png", "flag_ukraine.png", "flag_united_arab_emirates.png", "flag_uruquay.png",
        "flag_usa.png", "flag_uzbekistan.png", "flag_vanuatu.png", "flag_vatican_city.png", "flag_venezuela.png",
        "flag_vietnam.png", "flag_virgin_islands.png", "flag_wales.png", "flag_wallis_and_futuna.png", "flag_yemen.png",
        "flag_zambia.png", "flag_zimbabwe.png"
    };

    /// <summary>
    /// Currencies by their ISO code.
    /// </summary>
    private readonly Dictionary<string, CurrencyInfo> currencies = new Dictionary<string, CurrencyInfo>();

    /// <summary>
    /// ISO code of the currency picked in the drop-down, such as "USD"; set by
    /// ImageComboBoxEdit1SelectedValueChanged and returned by GetCurrencyCode, and null until that
    /// handler first runs.
    /// </summary>
    private string selectedCurrency;

    /// <summary>
    /// File that is created
    /// </summary>
    private FileInfo newFile;

    /// <summary>
    /// The handlers of the state change.
    /// </summary>
    private ChangedHandler changed;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    private SimpleButton buttonBrowse;
    /// <summary>
    /// Holds the folder part of newFile, written by SetDatabasePath and read back by
    /// TextBoxDBNameValidating to rebuild the full path.
    /// </summary>
    private TextEdit textBoxPath;
    private LayoutControl layoutControl1;
    private LayoutControlGroup layoutControlGroup1;
    private LayoutControlItem layoutControlItem1;
    private LayoutControlItem layoutControlItem2;
    private LayoutControlItem layoutControlItem3;
    private LayoutControlItem layoutControlItem4;
    /// <summary>
    /// Each item's Value is an ISO currency code and its image index points into
    /// imageCollectionSmallFlags, which is its SmallImages list.
    /// </summary>
    private ImageComboBoxEdit imageComboBoxEditCurrency;
    /// <summary>
    /// Flag images whose key names are set in InitializeComponent; Init turns those keys into the
    /// name-to-index map used for the currency items.
    /// </summary>
    private ImageCollection imageCollectionSmallFlags;
    /// <summary>
    /// Created with the components container, so it is disposed with it; marks the name box when
    /// validation fails.
    /// </summary>
    private DXErrorProvider dxErrorProvider1;
    /// <summary>
    /// Holds the file name without its extension; TextBoxDBNameValidating adds
    /// Constants.DBFileExtension back when it builds the path.
    /// </summary>
    private TextEdit textBoxDBName;

    /// <summary>
    /// Inicializes a new instance of the <see cref="NewDatabaseControl"/> control.
    /// </summary>
    public NewDatabaseControl()
    {
        // The designer controls must exist first, because Init reads the flag image collection and
        // adds items to the currency combo box.
        this.InitializeComponent();

        this.Init();
    }

    /// <summary>
    /// Возникает при изменении состояния
    /// </summary>
    public delegate void ChangedHandler(object sender, StateChangedEventArgs e);

    /// <summary>
    /// Добавляет обработчик изменения состояния.
    /// </summary>
    /// <param name="handler">The handler to add.</param>
    public void AddChangedHandler(ChangedHandler handler)
    {
        // Lock-free add: combine with the value just read and swap it in only if the field still
        // holds that value. If another thread changed the field in between, CompareExchange
        // returns the newer delegate, which differs from previous, so the loop retries with it.
        // When the field is null, Combine returns the handler itself.
        ChangedHandler current = this.changed;
        ChangedHandler previous;
        do
        {
            previous = current;
            ChangedHandler combined = (ChangedHandler)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref this.changed, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Удаляет обработчик изменения состояния.
    /// </summary>
    /// <param name="handler">The handler to remove.</param>
    public void RemoveChangedHandler(ChangedHandler handler)
    {
        // Same retry loop as AddChangedHandler. Removing a handler that is not in the list leaves
        // it as it was, and removing the last one leaves the field null.
        ChangedHandler current = this.changed;
        ChangedHandler previous;
        do
        {
            previous = current;
            ChangedHandler reduced = (ChangedHandler)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref this.changed, reduced, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Gets the selected currency.
    /// </summary>
    /// <returns>The selected currency.</returns>
    public string GetCurrencyCode()
    {
        return this.selectedCurrency;
    }

    /// <summary>
    /// Return the name of the file created/selected.
    /// </summary>
    /// <returns>FileName</returns>
    public string GetDatabasePath()
    {
        // newFile stays null until SetDatabasePath gets a non-empty path, so callers get an empty
        // string rather than a null reference.
        if (this.newFile == null)
        {
            return string.Empty;
        }

        return this.newFile.FullName;
    }

    /// <summary>
    /// Set the file location and name
    /// </summary>
    /// <param name="filePath">The path to the file to be opened.</param>
    public void SetDatabasePath(string filePath)
    {
        // A null or empty path is ignored, leaving the previous file and both text boxes as they
        // were.
        if (!string.IsNullOrEmpty(filePath))
        {
            // The FileInfo constructor throws ArgumentException or NotSupportedException for a
            // malformed path; because the assignment happens only after it returns, a failed call
            // leaves newFile unchanged. TextBoxDBNameValidating relies on these exceptions.
            this.newFile = new FileInfo(filePath);
            // Splits the path across the two boxes: for a file MyTradingDiary1 plus the extension
            // in folder D:\Data, the path box gets "D:\Data" and the name box gets
            // "MyTradingDiary1".
            this.textBoxPath.Text = this.newFile.DirectoryName;
            this.textBoxDBName.Text = Path.GetFileNameWithoutExtension(filePath);
        }
    }

    /// <summary>
    /// Set the default values of <see cref="NewDatabaseControl"/> fields.
    /// </summary>
    public void ResetToDefaultPath()
    {
        // CreateDefaultName returns the name with its extension; SetDatabasePath strips that
        // extension again for the name box.
        this.SetDatabasePath(this.CreateDefaultStorePath() + @"\" + this.CreateDefaultName());

        // Clears any mark left by an earlier validation so the reset page starts with no errors.
        this.dxErrorProvider1.ClearErrors();
    }

    /// <summary>
    /// Создает имя пути папки по умолчанию.
    /// </summary>
    /// <returns>Путь до папки с приложением.</returns>
    private string CreateDefaultStorePath()
    {
        // The last used folder is reused only while it still exists. Otherwise the default is the
        // MelbeLio folder under the user's Documents, which is created if missing.
        if (!string.IsNullOrEmpty(Settings.Default.LastDBLocation) &&
            Directory.Exists(Settings.Default.LastDBLocation))
        {
            return Settings.Default.LastDBLocation;
        }

        // SpecialFolder.Personal is the user's Documents folder; the subfolder name is appended
        // with a backslash separator.
        string docsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\MelbeLio";

        if (!Directory.Exists(docsPath))
        {
            // CreateDirectory also creates any missing parent folders; an IO failure here is not
            // caught and reaches the caller.
            Directory.CreateDirectory(docsPath);
        }

        return docsPath;
    }

    /// <summary>
    /// Creates the name of the default.
    /// </summary>
    /// <returns>Имя по умолчанию нового файла с базой данных.</returns>
    private string CreateDefaultName()
    {
        // The counter is incremented before its first use, so numbering starts at 1.
        int acc_index = 0;
        FileInfo file;
        string db_name;

        // ищем первый доступный номер
        do
        {
            acc_index++;
            db_name = "MyTradingDiary" + acc_index + Constants.DBFileExtension;
            // Probes the same folder that CreateDefaultStorePath returns: if MyTradingDiary1 and
            // MyTradingDiary2 already exist there, the third pass finds no file and the method
            // returns MyTradingDiary3 plus the extension. Only the file name is returned, not the
            // folder.
            file = new FileInfo(this.CreateDefaultStorePath() + @"\" + db_name);
        }
        while (file.Exists);

        return db_name;
    }

    /// <summary>
    /// Initializes the currency drop-down list, etc.
    /// </summary>
    /// <remarks>
    /// The currencies are collected from the specific cultures into the dictionary <see cref="currencies"/>.
    /// The preferred currencies are added to the combobox first, the remaining ones after them.
    /// </remarks>
    private void Init()
    {
        RegionInfo info;

        // используем правильные имена флагов
        Dictionary<string, int> names = new Dictionary<string, int>();
        for (int i = 0; i < this.imageCollectionSmallFlags.Images.InnerImages.Count; i++)
        {
            // Maps each image key to its position in the collection. InitializeComponent gives
            // every flag three keys, one per DPI suffix, so the plain name, such as
            // "flag_albania.png", finds the first set. Assigning through the indexer means a
            // repeated key keeps its last index instead of throwing.
            names[this.imageCollectionSmallFlags.Images.InnerImages[i].Name] = i;
        }

        // создаем имена валют и проверяем какую картинку-флаг выводить
        Exception ex;
        // RegionInfo(int) throws ArgumentException for an identifier that has no region; the catch
        // below logs the culture and goes on with the next one, so one bad culture does not stop
        // the list.
        foreach (CultureInfo item in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
        {
            try
            {
                info = new RegionInfo(item.LCID);

                // регион может содержать несколько стран с одной валютой (Евросоюз)
                if (this.currencies.ContainsKey(info.ISOCurrencySymbol))
                {
                    // у евросоюза правильный флаг, оставляем его
                    continue;
                }

                // Only the first culture seen for an ISO code is kept, because later ones hit the
                // ContainsKey check above. The euro is always shown with the EU flag rather than
                // the flag of whichever euro country came first.
                if (info.ISOCurrencySymbol == "EUR")
                {
                    // флаг уже добавлен
                    if (this.currencies.ContainsKey("EUR"))
                    {
                        continue;
                    }

                    // добавляем флаг евросоюза
                    CurrencyInfo euro = new CurrencyInfo();
                    euro.SetFlagImageName("flag_eu.png");
                    euro.SetCurrencyName(info.CurrencyEnglishName);
                    euro.SetSymbol(info.CurrencySymbol);
                    this.currencies[info.ISOCurrencySymbol] = euro;
                    continue;
                }

                // other currencies
                CurrencyInfo other = new CurrencyInfo();
                // Derives the flag file from the region's English name: "South Africa" becomes
                // "flag_south_africa.png". GetFlagIndex returns -1 when no image carries that
                // name, and the item is then shown without a flag.
                other.SetFlagImageName("flag_" + info.EnglishName.ToLowerInvariant().Replace(' ', '_') + ".png");
                other.SetCurrencyName(info.CurrencyEnglishName);
                other.SetSymbol(info.CurrencySymbol);
                this.currencies[info.ISOCurrencySymbol] = other;
            }
            catch (Exception exc)
            {
                // Logs both the exception and the culture's display name, so a maintainer can tell
                // which culture failed.
                ex = exc;
                Logger.Error("Error creating currency from culture info", ex);
                Logger.Error(item.DisplayName);
            }
        }

        // добавляем значки-валюты в первом порядке

        foreach (string item_sym in PreferredCurrencies)
        {
            // Walks the preferred codes in array order, so the drop-down begins USD, EUR, GBP and
            // so on, skipping any code that no culture provided, except USD.
            if (this.currencies.ContainsKey(item_sym))
            {
                CurrencyInfo cur = this.currencies[item_sym];

                try
                {
                    // создаем элемент
                    string name = cur.GetSymbol() + " (" + item_sym + ")";
                    // The item text is symbol, code in brackets, then the English currency name,
                    // for example "€ (EUR) Euro".
                    name += " " + cur.GetCurrencyName();

                    // при существующей картинке указываем ее
                    int flag_index = this.GetFlagIndex(cur.GetFlagImageName(), names);
                    ImageComboBoxItem combo_item;
                    // With an index of -1 the two-argument constructor is used, so the item has no
                    // image.
                    if (flag_index != -1)
                    {
                        combo_item = new ImageComboBoxItem(name, item_sym, flag_index);
                    }
                    else
                    {
                        combo_item = new ImageComboBoxItem(name, item_sym);
                    }

                    this.imageComboBoxEditCurrency.Properties.Items.Add(combo_item);
                    // Removing the code from the dictionary keeps the loop over the remaining
                    // currencies from adding the same entry a second time.
                    this.currencies.Remove(item_sym);
                }
                catch (Exception exc)
                {
                    ex = exc;
                    Logger.Error("Error creating currency from culture info", ex);
                    Logger.Error(item_sym);
                }
            }
            else if (item_sym == "USD")
            {
                // When no culture supplies USD, a fixed USD entry is still added, using the US
                // flag key as passed through FlagNameCorrection.
                ImageComboBoxItem combo_item = new ImageComboBoxItem(
                    "$ (USD)", "USD", names[RepositoryItemCurrencyEditor.FlagNameCorrection("flag_united_states.png")]);
                this.imageComboBoxEditCurrency.Properties.Items.Add(combo_item);

                // Remove on a missing key just returns false, so this does not throw when USD
                // never entered the dictionary.
                this.currencies.Remove(item_sym);
            }
        }

        // the remaining currencies are added after the preferred ones
        foreach (string item_sym in this.currencies.Keys)
        {
            // These items follow the dictionary's enumeration order, which is not sorted by code
            // or name. Afterwards index 0 is selected, which is the USD entry whenever that one
            // was added without an exception.
            CurrencyInfo cur = this.currencies[item_sym];

            // создаем элемент
            string name = cur.GetSymbol() + " (" + item_sym + ")";
            name += " " + cur.GetCurrencyName();

            // A failure while building one of these items is swallowed without logging, and that
            // currency is left out of the list.
            try
            {
                // добавляем валюту
                int flag_index = this.GetFlagIndex(cur.GetFlagImageName(), names);
                ImageComboBoxItem combo_item;
                if (flag_index != -1)
                {
                    combo_item = new ImageComboBoxItem(name, item_sym, flag_index);
                }
                else
                {
                    combo_item = new ImageComboBoxItem(name, item_sym);
                }

                this.imageComboBoxEditCurrency.Properties.Items.Add(combo_item);
            }
            catch
            {
            }
        }

        // choose the first in the list
        this.imageComboBoxEditCurrency.SelectedIndex = 0;
    }

    /// <summary>
    /// Возвращает индекс флага по имени.
    /// </summary>
    /// <param name="flagName">Имя флага.</param>
    /// <param name="names">Все имеющиеся имена флагов.</param>
    /// <returns>Индекс флага в списке флагов.</returns>
    private int GetFlagIndex(string flagName, Dictionary<string, int> names)
    {
        // The key is looked up after FlagNameCorrection, while the log line shows the name as it
        // was passed in.
        string name = RepositoryItemCurrencyEditor.FlagNameCorrection(flagName);

        if (names.ContainsKey(name))
        {
            return names[name];
        }

        Logger.Error("Flagname was not found: " + flagName);
        return -1;
    }

    /// <summary>
    /// Shows a dialog to choose the location and the name of the new database file.
    /// </summary>
    /// <param name="sender">An object that contains the event data.</param>
    /// <param name="e">TThe event data.</param>
    private void ButtonBrowseClick(object sender, EventArgs e)
    {
        // Remember which file we open.
        SaveFileDialog save_file_dialog = new SaveFileDialog();
        // The try/finally disposes the dialog even when showing it throws.
        try
        {
            // Both assignments end on the last used folder while it still exists; otherwise the
            // Documents subfolder is used.
            save_file_dialog.InitialDirectory = this.CreateDefaultStorePath();

            if (!string.IsNullOrEmpty(Settings.Default.LastDBLocation) &&
                Directory.Exists(Settings.Default.LastDBLocation))
            {
                save_file_dialog.InitialDirectory = Settings.Default.LastDBLocation;
            }

            // The file normally does not exist yet, so the dialog must not require an existing
            // file. It proposes the next free numbered name.
            save_file_dialog.CheckFileExists = false;
            save_file_dialog.FileName = this.CreateDefaultName();
            save_file_dialog.Filter = Constants.DatabaseFileDialogFilter;

            if (save_file_dialog.ShowDialog(this) == DialogResult.OK)
            {
                string fileName = save_file_dialog.FileName;
                // SetDatabasePath fills both boxes; ValidateChildren then runs
                // TextBoxDBNameValidating, so choosing an existing file marks the name box at
                // once.
                this.SetDatabasePath(fileName);
                this.ValidateChildren();
                // Storing the folder makes the next default path and the next dialog start there;
                // Save writes the setting out straight away.
                Settings.Default.LastDBLocation = Path.GetDirectoryName(save_file_dialog.FileName);
                Settings.Default.Save();
            }
        }
        finally
        {
            save_file_dialog.Dispose();
        }
    }

    /// <summary>
    /// Fired when validating the 'Database name'.
    /// </summary>
    /// <param name="sender">An object that contains the event data.</param>
    /// <param name="e">TThe event data.</param>
    private void TextBoxDBNameValidating(object sender, CancelEventArgs e)
    {
        // Cancel stays false so focus may always leave the box; a bad name is only marked through
        // the error provider.
        e.Cancel = false;

        // Do the locate task. A name that no file can have keeps the previous file and is marked
        // with the reason.
        try
        {
            // Rebuilds the full path from the folder box, the name box and the fixed extension.
            // The built string always has a separator, so it is never empty and SetDatabasePath
            // never skips it.
            this.SetDatabasePath(this.textBoxPath.Text + @"\" + this.textBoxDBName.Text + Constants.DBFileExtension);
        }
        catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
        {
            // On a malformed path newFile keeps its previous file, and the exception message is
            // shown next to the name box.
            this.dxErrorProvider1.SetError(this.textBoxDBName, ex.Message);
            return;
        }

        // Exists reflects the file system when the FileInfo was created, so a file made after this
        // check is not seen.
        if (this.newFile.Exists)
        {
            this.dxErrorProvider1.SetError(this.textBoxDBName, AppResources.DatabaseAlreadyExistsText());
        }
        else
        {
            // ClearErrors removes the marks on every control of this provider, not only on the
            // name box.
            this.dxErrorProvider1.ClearErrors();
        }
    }

    /// <summary>
    /// Fired when the currency is selected.
    /// </summary>
    /// <param name="sender">An object that contains the event data.</param>
    /// <param name="e">TThe event data.</param>
    private void ImageComboBoxEdit1SelectedValueChanged(object sender, EventArgs e)
    {
        // Value is the ISO code given to the item in Init; the cast fails if no item is selected.
        this.selectedCurrency = (string)((ImageComboBoxItem)this.imageComboBoxEditCurrency.SelectedItem).Value;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // The components container owns the flag image collection and the error provider, so
        // disposing it releases both.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(NewDatabaseControl));
        this.textBoxDBName = new TextEdit();
        this.layoutControl1 = new LayoutControl();
        this.textBoxPath = new TextEdit();
        this.buttonBrowse = new SimpleButton();
        this.imageComboBoxEditCurrency = new ImageComboBoxEdit();
        this.imageCollectionSmallFlags = new ImageCollection(this.components);
        this.layoutControlGroup1 = new LayoutControlGroup();
        this.layoutControlItem1 = new LayoutControlItem();
        this.layoutControlItem2 = new LayoutControlItem();
        this.layoutControlItem3 = new LayoutControlItem();
        this.layoutControlItem4 = new LayoutControlItem();
        this.dxErrorProvider1 = new DXErrorProvider(this.components);
        ((ISupportInitialize)this.textBoxDBName.Properties).BeginInit();
        ((ISupportInitialize)this.layoutControl1).BeginInit();
        this.layoutControl1.SuspendLayout();
        ((ISupportInitialize)this.textBoxPath.Properties).BeginInit();
        ((ISupportInitialize)this.imageComboBoxEditCurrency.Properties).BeginInit();
        ((ISupportInitialize)this.imageCollectionSmallFlags).BeginInit();
        ((ISupportInitialize)this.layoutControlGroup1).BeginInit();
        ((ISupportInitialize)this.layoutControlItem1).BeginInit();
        ((ISupportInitialize)this.layoutControlItem2).BeginInit();
        ((ISupportInitialize)this.layoutControlItem3).BeginInit();
        ((ISupportInitialize)this.layoutControlItem4).BeginInit();
        ((ISupportInitialize)this.dxErrorProvider1).BeginInit();
        this.SuspendLayout();

        // textBoxDBName
        resources.ApplyResources(this.textBoxDBName, "textBoxDBName");
        this.textBoxDBName.Name = "textBoxDBName";
        this.textBoxDBName.StyleController = this.layoutControl1;
        this.textBoxDBName.Validating += new CancelEventHandler(this.TextBoxDBNameValidating);

        // layoutControl1
        this.layoutControl1.Controls.Add(this.textBoxDBName);
        this.layoutControl1.Controls.Add(this.textBoxPath);
        this.layoutControl1.Controls.Add(this.buttonBrowse);
        this.layoutControl1.Controls.Add(this.imageComboBoxEditCurrency);
        resources.ApplyResources(this.layoutControl1, "layoutControl1");
        this.layoutControl1.Name = "layoutControl1";
        this.layoutControl1.Root = this.layoutControlGroup1;

        // textBoxPath
        resources.ApplyResources(this.textBoxPath, "textBoxPath");
        this.textBoxPath.Name = "textBoxPath";
        this.textBoxPath.StyleController = this.layoutControl1;

        // buttonBrowse
        resources.ApplyResources(this.buttonBrowse, "buttonBrowse");
        this.buttonBrowse.Name = "buttonBrowse";
        this.buttonBrowse.StyleController = this.layoutControl1;
        this.buttonBrowse.Click += new EventHandler(this.ButtonBrowseClick);

        // imageComboBoxEditCurrency
        resources.ApplyResources(this.imageComboBoxEditCurrency, "imageComboBoxEdit1");
        this.imageComboBoxEditCurrency.Name = "imageComboBoxEdit1";
        this.imageComboBoxEditCurrency.Properties.Buttons.AddRange(new EditorButton[]
        {
            new EditorButton((ButtonPredefines)resources.GetObject("imageComboBoxEdit1.Properties.Buttons"))
        });
        this.imageComboBoxEditCurrency.Properties.SmallImages = this.imageCollectionSmallFlags;
        this.imageComboBoxEditCurrency.StyleController = this.layoutControl1;
        this.imageComboBoxEditCurrency.SelectedValueChanged += new EventHandler(this.ImageComboBoxEdit1SelectedValueChanged);

        // imageCollectionSmallFlags
        resources.ApplyResources(this.imageCollectionSmallFlags, "imageCollectionSmallFlags");
        this.imageCollectionSmallFlags.ImageStream = (ImageCollectionStreamer)resources.GetObject("imageCollectionSmallFlags.ImageStream");
        this.imageCollectionSmallFlags.IsDpiAware = DefaultBoolean.True;
        string[] dpiSuffixes = { string.Empty, "_144DPI", "_192DPI" };
        for (int dpi = 0; dpi < dpiSuffixes.Length; dpi++)
        {
            for (int i = 0; i < FlagImageNames.Length; i++)
            {
                this.imageCollectionSmallFlags.Images.SetKeyName((dpi * FlagImageNames.Length) + i, FlagImageNames[i] + dpiSuffixes[dpi]);
            }
        }

        // layoutControlGroup1
        resources.ApplyResources(this.layoutControlGroup1, "layoutControlGroup1");
        this.layoutControlGroup1.EnableIndentsWithoutBorders = DefaultBoolean.True;
        this.layoutControlGroup1.GroupBordersVisible = false;
        this.layoutControlGroup1.Items.AddRange(new BaseLayoutItem[]
        {
            this.layoutControlItem1,
            this.layoutControlItem2,
            this.layoutControlItem3,
            this.layoutControlItem4
        });
        this.layoutControlGroup1.Location = new Point(0, 0);
        this.layoutControlGroup1.Name = "layoutControlGroup1";
        this.layoutControlGroup1.Size = new Size(804, 206);
        this.layoutControlGroup1.TextVisible = false;

        // layoutControlItem1
        this.layoutControlItem1.Control = this.textBoxDBName;
        resources.ApplyResources(this.layoutControlItem1, "layoutControlItem1");
        this.layoutControlItem1.Location = new Point(0, 0);
        this.layoutControlItem1.Name = "layoutControlItem1";
        this.layoutControlItem1.Size = new Size(764, 42);
        this.layoutControlItem1.TextSize = new Size(142, 25);

        // layoutControlItem2
        this.layoutControlItem2.Control = this.textBoxPath;
        resources.ApplyResources(this.layoutControlItem2, "layoutControlItem2");
        this.layoutControlItem2.Location = new Point(0, 42);
        this.layoutControlItem2.Name = "layoutControlItem2";
        this.layoutControlItem2.Size = new Size(604, 50);
        this.layoutControlItem2.TextSize = new Size(142, 25);

        // layoutControlItem3
        this.layoutControlItem3.Control = this.buttonBrowse;
        resources.ApplyResources(this.layoutControlItem3, "layoutControlItem3");
        this.layoutControlItem3.Location = new Point(604, 42);
        this.layoutControlItem3.Name = "layoutControlItem3";
        this.layoutControlItem3.Size = new Size(160, 50);
        this.layoutControlItem3.TextSize = new Size(0, 0);
        this.layoutControlItem3.TextVisible = false;

        // layoutControlItem4
        this.layoutControlItem4.Control = this.imageComboBoxEditCurrency;
        resources.ApplyResources(this.layoutControlItem4, "layoutControlItem4");
        this.layoutControlItem4.Location = new Point(0, 92);
        this.layoutControlItem4.Name = "layoutControlItem4";
        this.layoutControlItem4.Size = new Size(764, 74);
        this.layoutControlItem4.TextSize = new Size(142, 25);

        // dxErrorProvider1
        this.dxErrorProvider1.ContainerControl = this;

        // NewDatabaseControl
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.layoutControl1);
        this.Name = "NewDatabaseControl";
        ((ISupportInitialize)this.textBoxDBName.Properties).EndInit();
        ((ISupportInitialize)this.layoutControl1).EndInit();
        this.layoutControl1.ResumeLayout(false);
        ((ISupportInitialize)this.textBoxPath.Properties).EndInit();
        ((ISupportInitialize)this.imageComboBoxEditCurrency.Properties).EndInit();
        ((ISupportInitialize)this.imageCollectionSmallFlags).EndInit();
        ((ISupportInitialize)this.layoutControlGroup1).EndInit();
        ((ISupportInitialize)this.layoutControlItem1).EndInit();
        ((ISupportInitialize)this.layoutControlItem2).EndInit();
        ((ISupportInitialize)this.layoutControlItem3).EndInit();
        ((ISupportInitialize)this.layoutControlItem4).EndInit();
        ((ISupportInitialize)this.dxErrorProvider1).EndInit();
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Аргумент события изменения состояния
    /// </summary>
    public sealed class StateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// bool value
        /// </summary>
        private bool result;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="StateChangedEventArgs"/>.
        /// </summary>
        /// <param name="isOk">The state.</param>
        public StateChangedEventArgs(bool isOk)
        {
            // The state is fixed when the instance is created and cannot be changed later.
            this.result = isOk;
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <returns>The state.</returns>
        public bool GetState()
        {
            // Returns the value passed to the constructor.
            return this.result;
        }
    }

    /// <summary>
    /// Единица валюты.
    /// </summary>
    private sealed class CurrencyInfo
    {
        /// <summary>
        /// File name of the flag image, later matched against the image keys through GetFlagIndex.
        /// </summary>
        private string flagName;
        /// <summary>
        /// Currency symbol from the region, shown first in the item text.
        /// </summary>
        private string sign;
        /// <summary>
        /// English name of the currency, shown last in the item text.
        /// </summary>
        private string fullName;

        /// <summary>
        /// Gets the name of the flag.
        /// </summary>
        /// <returns>The name of the flag.</returns>
        public string GetFlagImageName()
        {
            // Returns the name set by Init, either derived from the region or the fixed EU flag
            // name.
            return this.flagName;
        }

        /// <summary>
        /// Sets the name of the flag.
        /// </summary>
        /// <param name="value">The name of the flag.</param>
        public void SetFlagImageName(string value)
        {
            // Stored as given, with no check that a matching image exists.
            this.flagName = value;
        }

        /// <summary>
        /// Gets the sign.
        /// </summary>
        /// <returns>The sign.</returns>
        public string GetSymbol()
        {
            // Returns the region's currency symbol, such as "$".
            return this.sign;
        }

        /// <summary>
        /// Сетит the sign.
        /// </summary>
        /// <param name="value">The sign.</param>
        public void SetSymbol(string value)
        {
            // Stored as given and used only to build the drop-down text.
            this.sign = value;
        }

        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <returns>The full name.</returns>
        public string GetCurrencyName()
        {
            // Returns the currency's English name taken from RegionInfo.
            return this.fullName;
        }

        /// <summary>
        /// Сетит the full name.
        /// </summary>
        /// <param name="value">The full name.</param>
        public void SetCurrencyName(string value)
        {
            // Stored as given; Init calls all three setters before adding the instance to the
            // dictionary.
            this.fullName = value;
        }
    }
}
