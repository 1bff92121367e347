/*
 * Builds a DevExpress image combo box whose items are currencies, each shown with its symbol, ISO
 * code, an optional English name and a flag icon. The static constructor registers the editor
 * under CustomEditName, and each instance loads a flag image collection and then calls FillItems.
 * FillItems walks the .NET specific cultures to build a map from ISO currency code to symbol, name
 * and flag key. It adds the frequent currencies first and the rest afterwards, both filtered by
 * the visible set. Flag keys derived from region names pass through CorrectRegionFlagName and
 * AppState.ScaleImageName before they are looked up among the image keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace PriraTor.DomainControls.RepositoryEditors
{

    // A registerable repository item derived from RepositoryItemImageComboBox. The [UserRepositoryItem] attribute
    // names the static registration method declared in this class.

    [UserRepositoryItem("RegisterCustomEdit")]
    public class RepositoryItemCurrencyEditor: RepositoryItemImageComboBox
    {
        /// <summary>
        /// Holds the display data for one ISO currency code. FillItems sets the values once, when
        /// it creates the entry, and reads them when it builds the item text and the flag lookup.
        /// </summary>
        private sealed class CurrencyInfo
        {
            private string flagName;
            private string currencySymbol;
            private string name;

            public string FlagFileName()
            {
                return flagName;
            }

            public void SetFlagFileName(string value)
            {
                flagName = value;
            }

            public string Symbol()
            {
                return currencySymbol;
            }

            public void SetSymbol(string value)
            {
                currencySymbol = value;
            }

            public string LongName()
            {
                return name;
            }

            public void SetLongName(string value)
            {
                name = value;
            }
        }
        #region OVERRIDED PROPERTIES/METHODS

        /// <summary>
        /// The item list is generated in code, so it is hidden from the designer and not
        /// serialized.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override ImageComboBoxItemCollection Items
        {
            get { return base.Items; }
        }

        public override string EditorTypeName
        {
            // This returns the same name that RegisterCustomEdit uses for the registration, which
            // is what connects instances to that registration.
            get { return CustomEditName; }
        }

        #endregion

        #region CUSTOM EDITOR REGISTRATION

        /// <summary>
        /// The static constructor registers the editor once per AppDomain, before the first
        /// instance or static member is used.
        /// </summary>
        static RepositoryItemCurrencyEditor()
        {
            RegisterCustomEdit();
        }

        // The name of the custom edit. It's used instead of the class type name.

        public const string CustomEditName = "(TDP) Currency combo box";

        // Registers the custom editor. Its name is specified in the UserRepositoryItem() attribute of the custom item.

        public static void RegisterCustomEdit()
        {
            Image image = null;
            try
            {
                // This image is only the editor icon for the registration. If the resource is
                // missing, the editor is registered with no image.
                Bitmap flagHungaryPng = ((Bitmap) (new System.ComponentModel.ComponentResourceManager(typeof(RepositoryItemCurrencyEditor)).GetObject("flag_hungary.png")));
                image = flagHungaryPng;
            }
            catch
            {
            }
            // The registration pairs ImageComboBoxEdit with this repository item, the image combo
            // box view info and a new painter, under CustomEditName.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName, typeof(DevExpress.XtraEditors.ImageComboBoxEdit), typeof(RepositoryItemCurrencyEditor), typeof(ImageComboBoxEditViewInfo), new ImageComboBoxEditPainter(), true, image));
        }

        #endregion

        /// <summary>
        /// The order of this array is the order of the top of the drop-down. The rest follow in
        /// dictionary enumeration order.
        /// </summary>
        private static readonly string[] _frequentCurrencies = { "USD", "EUR", "GBP", "CAD", "CHF", "JPY", "AUD", "HKD", "SEK", "NOK", "HUF" };
        
        /// <summary>
        /// Keys are ISO codes taken from RegionInfo.ISOCurrencySymbol. The map lives as long as the
        /// instance: FillItems removes the frequent codes it has added, and any codes that are not
        /// frequent stay in the map across calls.
        /// </summary>
        private Dictionary<string, CurrencyInfo> dictFlags = new Dictionary<string, CurrencyInfo>();
        /// <summary>
        /// This holds ISO codes to show. FillItems treats an empty set as showing everything, and
        /// SetVisibleCurrenciesOnly replaces the reference.
        /// </summary>
        private HashSet<string> visibleItems = new HashSet<string>();

        public bool UseSmallImagesOny
        {
            get { return _isUseSmallImagesOny; }

            set { _isUseSmallImagesOny = value; }
        }

        /// <summary>
        /// Created in InitializeComponent and owned by components. It holds 696 keyed images: 232
        /// base names at indexes 0–231, then _144DPI and _192DPI variants in the same order. For
        /// example, flag_hungary.png is at 95, its _144DPI variant at 327 (95+232) and its _192DPI
        /// variant at 559.
        /// </summary>
        private ImageCollection commonImageListSmall = null;
        private System.ComponentModel.IContainer components;

        private bool _isUseSmallImagesOny = false;
        private bool _isUseLongNames = false;

        public bool UseLongNames
        {
            get { return _isUseLongNames; }

            set { _isUseLongNames = value; }
        }

        /// <summary>
        /// The order matters. FillItems reads commonImageListSmall, which is null until
        /// InitializeComponent runs, so swapping the first two calls would throw.
        /// </summary>
        public RepositoryItemCurrencyEditor()
        {
            InitializeComponent();
            FillItems();
            // Item image indexes point into commonImageListSmall, so that collection must be the
            // one assigned as SmallImages.
            SmallImages = commonImageListSmall;
        }

        /// <summary>
        /// This replaces the set instead of copying it and rebuilds the list. An empty set shows
        /// every currency.
        /// </summary>
        public void SetVisibleCurrenciesOnly(HashSet<string> visibleItems)
        {
            // A null argument makes the visibleItems.Any() call in FillItems throw, because
            // nothing here guards against it.
            this.visibleItems = visibleItems;
            FillItems();
        }

        /// <summary>
        /// The image stream comes from the class resources. The SetKeyName calls attach the names
        /// that FillItems later maps to indexes, so a key renamed here must match what
        /// CorrectRegionFlagName and ScaleImageName produce.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RepositoryItemCurrencyEditor));
            this.commonImageListSmall = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.commonImageListSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.commonImageListSmall.ImageSize = new System.Drawing.Size(16, 16);
            this.commonImageListSmall.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollectionSmallFlags.ImageStream")));
            this.commonImageListSmall.IsDpiAware = DevExpress.Utils.DefaultBoolean.True;
            this.commonImageListSmall.Images.SetKeyName(0, "flag_afghanistan.png");
            this.commonImageListSmall.Images.SetKeyName(1, "flag_albania.png");
            this.commonImageListSmall.Images.SetKeyName(2, "flag_algeria.png");
            this.commonImageListSmall.Images.SetKeyName(3, "flag_american_samoa.png");
            this.commonImageListSmall.Images.SetKeyName(4, "flag_andorra.png");
            this.commonImageListSmall.Images.SetKeyName(5, "flag_angola.png");
            this.commonImageListSmall.Images.SetKeyName(6, "flag_anguilla.png");
            this.commonImageListSmall.Images.SetKeyName(7, "flag_antigua_and_barbuda.png");
            this.commonImageListSmall.Images.SetKeyName(8, "flag_argentina.png");
            this.commonImageListSmall.Images.SetKeyName(9, "flag_armenia.png");
            this.commonImageListSmall.Images.SetKeyName(10, "flag_aruba.png");
            this.commonImageListSmall.Images.SetKeyName(11, "flag_australia.png");
            this.commonImageListSmall.Images.SetKeyName(12, "flag_austria.png");
            this.commonImageListSmall.Images.SetKeyName(13, "flag_azerbaijan.png");
            this.commonImageListSmall.Images.SetKeyName(14, "flag_bahamas.png");
            this.commonImageListSmall.Images.SetKeyName(15, "flag_bahrain.png");
            this.commonImageListSmall.Images.SetKeyName(16, "flag_bangladesh.png");
            this.commonImageListSmall.Images.SetKeyName(17, "flag_barbados.png");
            this.commonImageListSmall.Images.SetKeyName(18, "flag_belarus.png");
            this.commonImageListSmall.Images.SetKeyName(19, "flag_belgium.png");
            this.commonImageListSmall.Images.SetKeyName(20, "flag_belize.png");
            this.commonImageListSmall.Images.SetKeyName(21, "flag_benin.png");
            this.commonImageListSmall.Images.SetKeyName(22, "flag_bermuda.png");
            this.commonImageListSmall.Images.SetKeyName(23, "flag_bhutan.png");
            this.commonImageListSmall.Images.SetKeyName(24, "flag_bolivia.png");
            this.commonImageListSmall.Images.SetKeyName(25, "flag_bosnia_and_herzegovina.png");
            this.commonImageListSmall.Images.SetKeyName(26, "flag_botswana.png");
            this.commonImageListSmall.Images.SetKeyName(27, "flag_brazil.png");
            this.commonImageListSmall.Images.SetKeyName(28, "flag_british_indian_ocean_territory.png");
            this.commonImageListSmall.Images.SetKeyName(29, "flag_british_virgin_islands.png");
            this.commonImageListSmall.Images.SetKeyName(30, "flag_brunei.png");
            this.commonImageListSmall.Images.SetKeyName(31, "flag_bulgaria.png");
            this.commonImageListSmall.Images.SetKeyName(32, "flag_burkina_faso.png");
            this.commonImageListSmall.Images.SetKeyName(33, "flag_burma.png");
            this.commonImageListSmall.Images.SetKeyName(34, "flag_burundi.png");
            this.commonImageListSmall.Images.SetKeyName(35, "flag_cambodia.png");
            this.commonImageListSmall.Images.SetKeyName(36, "flag_cameroon.png");
            this.commonImageListSmall.Images.SetKeyName(37, "flag_canada.png");
            this.commonImageListSmall.Images.SetKeyName(38, "flag_cape_verde.png");
            this.commonImageListSmall.Images.SetKeyName(39, "flag_cayman_islands.png");
            this.commonImageListSmall.Images.SetKeyName(40, "flag_central_african_republic.png");
            this.commonImageListSmall.Images.SetKeyName(41, "flag_chad.png");
            this.commonImageListSmall.Images.SetKeyName(42, "flag_chile.png");
            this.commonImageListSmall.Images.SetKeyName(43, "flag_china.png");
            this.commonImageListSmall.Images.SetKeyName(44, "flag_colombia.png");
            this.commonImageListSmall.Images.SetKeyName(45, "flag_comoros.png");
            this.commonImageListSmall.Images.SetKeyName(46, "flag_congo_democratic_republic.png");
            this.commonImageListSmall.Images.SetKeyName(47, "flag_congo_republic.png");
            this.commonImageListSmall.Images.SetKeyName(48, "flag_cook_islands.png");
            this.commonImageListSmall.Images.SetKeyName(49, "flag_costa_rica.png");
            this.commonImageListSmall.Images.SetKeyName(50, "flag_cote_divoire.png");
            this.commonImageListSmall.Images.SetKeyName(51, "flag_croatia.png");
            this.commonImageListSmall.Images.SetKeyName(52, "flag_cuba.png");
            this.commonImageListSmall.Images.SetKeyName(53, "flag_cyprus.png");
            this.commonImageListSmall.Images.SetKeyName(54, "flag_czech_republic.png");
            this.commonImageListSmall.Images.SetKeyName(55, "flag_denmark.png");
            this.commonImageListSmall.Images.SetKeyName(56, "flag_djibouti.png");
            this.commonImageListSmall.Images.SetKeyName(57, "flag_dominica.png");
            this.commonImageListSmall.Images.SetKeyName(58, "flag_dominican_republic.png");
            this.commonImageListSmall.Images.SetKeyName(59, "flag_east_timor.png");
            this.commonImageListSmall.Images.SetKeyName(60, "flag_egypt.png");
            this.commonImageListSmall.Images.SetKeyName(61, "flag_el_salvador.png");
            this.commonImageListSmall.Images.SetKeyName(62, "flag_england.png");
            this.commonImageListSmall.Images.SetKeyName(63, "flag_equador.png");
            this.commonImageListSmall.Images.SetKeyName(64, "flag_equatorial_guinea.png");
            this.commonImageListSmall.Images.SetKeyName(65, "flag_eritrea.png");
            this.commonImageListSmall.Images.SetKeyName(66, "flag_estonia.png");
            this.commonImageListSmall.Images.SetKeyName(67, "flag_ethiopia.png");
            this.commonImageListSmall.Images.SetKeyName(68, "flag_eu.png");
            this.commonImageListSmall.Images.SetKeyName(69, "flag_falkland_islands.png");
            this.commonImageListSmall.Images.SetKeyName(70, "flag_faroe_islands.png");
            this.commonImageListSmall.Images.SetKeyName(71, "flag_fiji.png");
            this.commonImageListSmall.Images.SetKeyName(72, "flag_finland.png");
            this.commonImageListSmall.Images.SetKeyName(73, "flag_france.png");
            this.commonImageListSmall.Images.SetKeyName(74, "flag_french_polynesia.png");
            this.commonImageListSmall.Images.SetKeyName(75, "flag_gabon.png");
            this.commonImageListSmall.Images.SetKeyName(76, "flag_gambia.png");
            this.commonImageListSmall.Images.SetKeyName(77, "flag_generic.png");
            this.commonImageListSmall.Images.SetKeyName(78, "flag_georgia.png");
            this.commonImageListSmall.Images.SetKeyName(79, "flag_germany.png");
            this.commonImageListSmall.Images.SetKeyName(80, "flag_ghana.png");
            this.commonImageListSmall.Images.SetKeyName(81, "flag_gibraltar.png");
            this.commonImageListSmall.Images.SetKeyName(82, "flag_great_britain.png");
            this.commonImageListSmall.Images.SetKeyName(83, "flag_greece.png");
            this.commonImageListSmall.Images.SetKeyName(84, "flag_greenland.png");
            this.commonImageListSmall.Images.SetKeyName(85, "flag_grenada.png");
            this.commonImageListSmall.Images.SetKeyName(86, "flag_guam.png");
            this.commonImageListSmall.Images.SetKeyName(87, "flag_guatemala.png");
            this.commonImageListSmall.Images.SetKeyName(88, "flag_guernsey.png");
            this.commonImageListSmall.Images.SetKeyName(89, "flag_guinea.png");
            this.commonImageListSmall.Images.SetKeyName(90, "flag_guinea_bissau.png");
            this.commonImageListSmall.Images.SetKeyName(91, "flag_guyana.png");
            this.commonImageListSmall.Images.SetKeyName(92, "flag_haiti.png");
            this.commonImageListSmall.Images.SetKeyName(93, "flag_honduras.png");
            this.commonImageListSmall.Images.SetKeyName(94, "flag_hong_kong.png");
            this.commonImageListSmall.Images.SetKeyName(95, "flag_hungary.png");
            this.commonImageListSmall.Images.SetKeyName(96, "flag_iceland.png");
            this.commonImageListSmall.Images.SetKeyName(97, "flag_india.png");
            this.commonImageListSmall.Images.SetKeyName(98, "flag_indonesia.png");
            this.commonImageListSmall.Images.SetKeyName(99, "flag_iran.png");
            this.commonImageListSmall.Images.SetKeyName(100, "flag_iraq.png");
            this.commonImageListSmall.Images.SetKeyName(101, "flag_ireland.png");
            this.commonImageListSmall.Images.SetKeyName(102, "flag_isle_of_man.png");
            this.commonImageListSmall.Images.SetKeyName(103, "flag_israel.png");
            this.commonImageListSmall.Images.SetKeyName(104, "flag_italy.png");
            this.commonImageListSmall.Images.SetKeyName(105, "flag_jamaica.png");
            this.commonImageListSmall.Images.SetKeyName(106, "flag_japan.png");
            this.commonImageListSmall.Images.SetKeyName(107, "flag_jersey.png");
            this.commonImageListSmall.Images.SetKeyName(108, "flag_jordan.png");
            this.commonImageListSmall.Images.SetKeyName(109, "flag_kazakhstan.png");
            this.commonImageListSmall.Images.SetKeyName(110, "flag_kenya.png");
            this.commonImageListSmall.Images.SetKeyName(111, "flag_kiribati.png");
            this.commonImageListSmall.Images.SetKeyName(112, "flag_kuwait.png");
            this.commonImageListSmall.Images.SetKeyName(113, "flag_kyrgyzstan.png");
            this.commonImageListSmall.Images.SetKeyName(114, "flag_laos.png");
            this.commonImageListSmall.Images.SetKeyName(115, "flag_latvia.png");
            this.commonImageListSmall.Images.SetKeyName(116, "flag_lebanon.png");
            this.commonImageListSmall.Images.SetKeyName(117, "flag_lesotho.png");
            this.commonImageListSmall.Images.SetKeyName(118, "flag_liberia.png");
            this.commonImageListSmall.Images.SetKeyName(119, "flag_libya.png");
            this.commonImageListSmall.Images.SetKeyName(120, "flag_liechtenstein.png");
            this.commonImageListSmall.Images.SetKeyName(121, "flag_lithuania.png");
            this.commonImageListSmall.Images.SetKeyName(122, "flag_luxembourg.png");
            this.commonImageListSmall.Images.SetKeyName(123, "flag_macau.png");
            this.commonImageListSmall.Images.SetKeyName(124, "flag_macedonia.png");
            this.commonImageListSmall.Images.SetKeyName(125, "flag_madagascar.png");
            this.commonImageListSmall.Images.SetKeyName(126, "flag_malawi.png");
            this.commonImageListSmall.Images.SetKeyName(127, "flag_malaysia.png");
            this.commonImageListSmall.Images.SetKeyName(128, "flag_maledives.png");
            this.commonImageListSmall.Images.SetKeyName(129, "flag_mali.png");
            this.commonImageListSmall.Images.SetKeyName(130, "flag_malta.png");
            this.commonImageListSmall.Images.SetKeyName(131, "flag_marshall_islands.png");
            this.commonImageListSmall.Images.SetKeyName(132, "flag_martinique.png");
            this.commonImageListSmall.Images.SetKeyName(133, "flag_mauretania.png");
            this.commonImageListSmall.Images.SetKeyName(134, "flag_mauritius.png");
            this.commonImageListSmall.Images.SetKeyName(135, "flag_mexico.png");
            this.commonImageListSmall.Images.SetKeyName(136, "flag_micronesia.png");
            this.commonImageListSmall.Images.SetKeyName(137, "flag_moldova.png");
            this.commonImageListSmall.Images.SetKeyName(138, "flag_monaco.png");
            this.commonImageListSmall.Images.SetKeyName(139, "flag_mongolia.png");
            this.commonImageListSmall.Images.SetKeyName(140, "flag_montserrat.png");
            this.commonImageListSmall.Images.SetKeyName(141, "flag_morocco.png");
            this.commonImageListSmall.Images.SetKeyName(142, "flag_mozambique.png");
            this.commonImageListSmall.Images.SetKeyName(143, "flag_namibia.png");
            this.commonImageListSmall.Images.SetKeyName(144, "flag_nauru.png");
            this.commonImageListSmall.Images.SetKeyName(145, "flag_nepal.png");
            this.commonImageListSmall.Images.SetKeyName(146, "flag_netherlands.png");
            this.commonImageListSmall.Images.SetKeyName(147, "flag_netherlands_antilles.png");
            this.commonImageListSmall.Images.SetKeyName(148, "flag_new_zealand.png");
            this.commonImageListSmall.Images.SetKeyName(149, "flag_nicaragua.png");
            this.commonImageListSmall.Images.SetKeyName(150, "flag_niger.png");
            this.commonImageListSmall.Images.SetKeyName(151, "flag_nigeria.png");
            this.commonImageListSmall.Images.SetKeyName(152, "flag_niue.png");
            this.commonImageListSmall.Images.SetKeyName(153, "flag_norfolk_island.png");
            this.commonImageListSmall.Images.SetKeyName(154, "flag_north_korea.png");
            this.commonImageListSmall.Images.SetKeyName(155, "flag_northern_mariana_islands.png");
            this.commonImageListSmall.Images.SetKeyName(156, "flag_norway.png");
            this.commonImageListSmall.Images.SetKeyName(157, "flag_oman.png");
            this.commonImageListSmall.Images.SetKeyName(158, "flag_pakistan.png");
            this.commonImageListSmall.Images.SetKeyName(159, "flag_palau.png");
            this.commonImageListSmall.Images.SetKeyName(160, "flag_panama.png");
            this.commonImageListSmall.Images.SetKeyName(161, "flag_papua_new_guinea.png");
            this.commonImageListSmall.Images.SetKeyName(162, "flag_paraquay.png");
            this.commonImageListSmall.Images.SetKeyName(163, "flag_peru.png");
            this.commonImageListSmall.Images.SetKeyName(164, "flag_philippines.png");
            this.commonImageListSmall.Images.SetKeyName(165, "flag_pitcairn_islands.png");
            this.commonImageListSmall.Images.SetKeyName(166, "flag_poland.png");
            this.commonImageListSmall.Images.SetKeyName(167, "flag_portugal.png");
            this.commonImageListSmall.Images.SetKeyName(168, "flag_puerto_rico.png");
            this.commonImageListSmall.Images.SetKeyName(169, "flag_qatar.png");
            this.commonImageListSmall.Images.SetKeyName(170, "flag_romania.png");
            this.commonImageListSmall.Images.SetKeyName(171, "flag_russia.png");
            this.commonImageListSmall.Images.SetKeyName(172, "flag_rwanda.png");
            this.commonImageListSmall.Images.SetKeyName(173, "flag_saint_helena.png");
            this.commonImageListSmall.Images.SetKeyName(174, "flag_saint_kitts_and_nevis.png");
            this.commonImageListSmall.Images.SetKeyName(175, "flag_saint_lucia.png");
            this.commonImageListSmall.Images.SetKeyName(176, "flag_saint_pierre_and_miquelon.png");
            this.commonImageListSmall.Images.SetKeyName(177, "flag_saint_vincent_and_the_grenadines.png");
            this.commonImageListSmall.Images.SetKeyName(178, "flag_samoa.png");
            this.commonImageListSmall.Images.SetKeyName(179, "flag_san_marino.png");
            this.commonImageListSmall.Images.SetKeyName(180, "flag_sao_tome_and_principe.png");
            this.commonImageListSmall.Images.SetKeyName(181, "flag_saudi_arabia.png");
            this.commonImageListSmall.Images.SetKeyName(182, "flag_scotland.png");
            this.commonImageListSmall.Images.SetKeyName(183, "flag_senegal.png");
            this.commonImageListSmall.Images.SetKeyName(184, "flag_serbia_montenegro.png");
            this.commonImageListSmall.Images.SetKeyName(185, "flag_seychelles.png");
            this.commonImageListSmall.Images.SetKeyName(186, "flag_sierra_leone.png");
            this.commonImageListSmall.Images.SetKeyName(187, "flag_singapore.png");
            this.commonImageListSmall.Images.SetKeyName(188, "flag_slovakia.png");
            this.commonImageListSmall.Images.SetKeyName(189, "flag_slovenia.png");
            this.commonImageListSmall.Images.SetKeyName(190, "flag_solomon_islands.png");
            this.commonImageListSmall.Images.SetKeyName(191, "flag_somalia.png");
            this.commonImageListSmall.Images.SetKeyName(192, "flag_south_africa.png");
            this.commonImageListSmall.Images.SetKeyName(193, "flag_south_georgia.png");
            this.commonImageListSmall.Images.SetKeyName(194, "flag_south_korea.png");
            this.commonImageListSmall.Images.SetKeyName(195, "flag_spain.png");
            this.commonImageListSmall.Images.SetKeyName(196, "flag_sri_lanka.png");
            this.commonImageListSmall.Images.SetKeyName(197, "flag_sudan.png");
            this.commonImageListSmall.Images.SetKeyName(198, "flag_suriname.png");
            this.commonImageListSmall.Images.SetKeyName(199, "flag_swaziland.png");
            this.commonImageListSmall.Images.SetKeyName(200, "flag_sweden.png");
            this.commonImageListSmall.Images.SetKeyName(201, "flag_switzerland.png");
            this.commonImageListSmall.Images.SetKeyName(202, "flag_syria.png");
            this.commonImageListSmall.Images.SetKeyName(203, "flag_taiwan.png");
            this.commonImageListSmall.Images.SetKeyName(204, "flag_tajikistan.png");
            this.commonImageListSmall.Images.SetKeyName(205, "flag_tanzania.png");
            this.commonImageListSmall.Images.SetKeyName(206, "flag_thailand.png");
            this.commonImageListSmall.Images.SetKeyName(207, "flag_tibet.png");
            this.commonImageListSmall.Images.SetKeyName(208, "flag_togo.png");
            this.commonImageListSmall.Images.SetKeyName(209, "flag_tonga.png");
            this.commonImageListSmall.Images.SetKeyName(210, "flag_trinidad_and_tobago.png");
            this.commonImageListSmall.Images.SetKeyName(211, "flag_tunisia.png");
            this.commonImageListSmall.Images.SetKeyName(212, "flag_turkey.png");
            this.commonImageListSmall.Images.SetKeyName(213, "flag_turkmenistan.png");
            this.commonImageListSmall.Images.SetKeyName(214, "flag_turks_and_caicos_islands.png");
            this.commonImageListSmall.Images.SetKeyName(215, "flag_tuvalu.png");
            this.commonImageListSmall.Images.SetKeyName(216, "flag_uganda.png");
            this.commonImageListSmall.Images.SetKeyName(217, "flag_ukraine.png");
            this.commonImageListSmall.Images.SetKeyName(218, "flag_united_arab_emirates.png");
            this.commonImageListSmall.Images.SetKeyName(219, "flag_uruquay.png");
            this.commonImageListSmall.Images.SetKeyName(220, "flag_usa.png");
            this.commonImageListSmall.Images.SetKeyName(221, "flag_uzbekistan.png");
            this.commonImageListSmall.Images.SetKeyName(222, "flag_vanuatu.png");
            this.commonImageListSmall.Images.SetKeyName(223, "flag_vatican_city.png");
            this.commonImageListSmall.Images.SetKeyName(224, "flag_venezuela.png");
            this.commonImageListSmall.Images.SetKeyName(225, "flag_vietnam.png");
            this.commonImageListSmall.Images.SetKeyName(226, "flag_virgin_islands.png");
            this.commonImageListSmall.Images.SetKeyName(227, "flag_wales.png");
            this.commonImageListSmall.Images.SetKeyName(228, "flag_wallis_and_futuna.png");
            this.commonImageListSmall.Images.SetKeyName(229, "flag_yemen.png");
            this.commonImageListSmall.Images.SetKeyName(230, "flag_zambia.png");
            this.commonImageListSmall.Images.SetKeyName(231, "flag_zimbabwe.png");
            this.commonImageListSmall.Images.SetKeyName(232, "flag_afghanistan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(233, "flag_albania.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(234, "flag_algeria.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(235, "flag_american_samoa.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(236, "flag_andorra.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(237, "flag_angola.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(238, "flag_anguilla.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(239, "flag_antigua_and_barbuda.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(240, "flag_argentina.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(241, "flag_armenia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(242, "flag_aruba.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(243, "flag_australia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(244, "flag_austria.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(245, "flag_azerbaijan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(246, "flag_bahamas.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(247, "flag_bahrain.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(248, "flag_bangladesh.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(249, "flag_barbados.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(250, "flag_belarus.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(251, "flag_belgium.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(252, "flag_belize.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(253, "flag_benin.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(254, "flag_bermuda.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(255, "flag_bhutan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(256, "flag_bolivia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(257, "flag_bosnia_and_herzegovina.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(258, "flag_botswana.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(259, "flag_brazil.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(260, "flag_british_indian_ocean_territory.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(261, "flag_british_virgin_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(262, "flag_brunei.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(263, "flag_bulgaria.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(264, "flag_burkina_faso.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(265, "flag_burma.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(266, "flag_burundi.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(267, "flag_cambodia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(268, "flag_cameroon.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(269, "flag_canada.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(270, "flag_cape_verde.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(271, "flag_cayman_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(272, "flag_central_african_republic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(273, "flag_chad.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(274, "flag_chile.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(275, "flag_china.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(276, "flag_colombia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(277, "flag_comoros.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(278, "flag_congo_democratic_republic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(279, "flag_congo_republic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(280, "flag_cook_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(281, "flag_costa_rica.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(282, "flag_cote_divoire.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(283, "flag_croatia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(284, "flag_cuba.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(285, "flag_cyprus.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(286, "flag_czech_republic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(287, "flag_denmark.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(288, "flag_djibouti.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(289, "flag_dominica.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(290, "flag_dominican_republic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(291, "flag_east_timor.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(292, "flag_egypt.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(293, "flag_el_salvador.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(294, "flag_england.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(295, "flag_equador.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(296, "flag_equatorial_guinea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(297, "flag_eritrea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(298, "flag_estonia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(299, "flag_ethiopia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(300, "flag_eu.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(301, "flag_falkland_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(302, "flag_faroe_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(303, "flag_fiji.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(304, "flag_finland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(305, "flag_france.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(306, "flag_french_polynesia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(307, "flag_gabon.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(308, "flag_gambia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(309, "flag_generic.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(310, "flag_georgia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(311, "flag_germany.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(312, "flag_ghana.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(313, "flag_gibraltar.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(314, "flag_great_britain.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(315, "flag_greece.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(316, "flag_greenland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(317, "flag_grenada.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(318, "flag_guam.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(319, "flag_guatemala.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(320, "flag_guernsey.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(321, "flag_guinea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(322, "flag_guinea_bissau.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(323, "flag_guyana.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(324, "flag_haiti.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(325, "flag_honduras.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(326, "flag_hong_kong.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(327, "flag_hungary.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(328, "flag_iceland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(329, "flag_india.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(330, "flag_indonesia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(331, "flag_iran.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(332, "flag_iraq.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(333, "flag_ireland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(334, "flag_isle_of_man.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(335, "flag_israel.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(336, "flag_italy.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(337, "flag_jamaica.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(338, "flag_japan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(339, "flag_jersey.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(340, "flag_jordan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(341, "flag_kazakhstan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(342, "flag_kenya.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(343, "flag_kiribati.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(344, "flag_kuwait.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(345, "flag_kyrgyzstan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(346, "flag_laos.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(347, "flag_latvia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(348, "flag_lebanon.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(349, "flag_lesotho.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(350, "flag_liberia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(351, "flag_libya.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(352, "flag_liechtenstein.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(353, "flag_lithuania.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(354, "flag_luxembourg.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(355, "flag_macau.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(356, "flag_macedonia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(357, "flag_madagascar.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(358, "flag_malawi.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(359, "flag_malaysia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(360, "flag_maledives.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(361, "flag_mali.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(362, "flag_malta.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(363, "flag_marshall_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(364, "flag_martinique.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(365, "flag_mauretania.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(366, "flag_mauritius.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(367, "flag_mexico.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(368, "flag_micronesia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(369, "flag_moldova.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(370, "flag_monaco.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(371, "flag_mongolia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(372, "flag_montserrat.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(373, "flag_morocco.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(374, "flag_mozambique.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(375, "flag_namibia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(376, "flag_nauru.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(377, "flag_nepal.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(378, "flag_netherlands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(379, "flag_netherlands_antilles.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(380, "flag_new_zealand.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(381, "flag_nicaragua.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(382, "flag_niger.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(383, "flag_nigeria.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(384, "flag_niue.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(385, "flag_norfolk_island.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(386, "flag_north_korea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(387, "flag_northern_mariana_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(388, "flag_norway.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(389, "flag_oman.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(390, "flag_pakistan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(391, "flag_palau.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(392, "flag_panama.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(393, "flag_papua_new_guinea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(394, "flag_paraquay.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(395, "flag_peru.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(396, "flag_philippines.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(397, "flag_pitcairn_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(398, "flag_poland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(399, "flag_portugal.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(400, "flag_puerto_rico.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(401, "flag_qatar.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(402, "flag_romania.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(403, "flag_russia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(404, "flag_rwanda.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(405, "flag_saint_helena.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(406, "flag_saint_kitts_and_nevis.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(407, "flag_saint_lucia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(408, "flag_saint_pierre_and_miquelon.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(409, "flag_saint_vincent_and_the_grenadines.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(410, "flag_samoa.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(411, "flag_san_marino.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(412, "flag_sao_tome_and_principe.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(413, "flag_saudi_arabia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(414, "flag_scotland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(415, "flag_senegal.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(416, "flag_serbia_montenegro.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(417, "flag_seychelles.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(418, "flag_sierra_leone.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(419, "flag_singapore.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(420, "flag_slovakia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(421, "flag_slovenia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(422, "flag_solomon_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(423, "flag_somalia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(424, "flag_south_africa.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(425, "flag_south_georgia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(426, "flag_south_korea.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(427, "flag_spain.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(428, "flag_sri_lanka.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(429, "flag_sudan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(430, "flag_suriname.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(431, "flag_swaziland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(432, "flag_sweden.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(433, "flag_switzerland.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(434, "flag_syria.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(435, "flag_taiwan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(436, "flag_tajikistan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(437, "flag_tanzania.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(438, "flag_thailand.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(439, "flag_tibet.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(440, "flag_togo.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(441, "flag_tonga.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(442, "flag_trinidad_and_tobago.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(443, "flag_tunisia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(444, "flag_turkey.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(445, "flag_turkmenistan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(446, "flag_turks_and_caicos_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(447, "flag_tuvalu.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(448, "flag_uganda.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(449, "flag_ukraine.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(450, "flag_united_arab_emirates.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(451, "flag_uruquay.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(452, "flag_usa.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(453, "flag_uzbekistan.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(454, "flag_vanuatu.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(455, "flag_vatican_city.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(456, "flag_venezuela.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(457, "flag_vietnam.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(458, "flag_virgin_islands.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(459, "flag_wales.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(460, "flag_wallis_and_futuna.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(461, "flag_yemen.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(462, "flag_zambia.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(463, "flag_zimbabwe.png_144DPI");
            this.commonImageListSmall.Images.SetKeyName(464, "flag_afghanistan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(465, "flag_albania.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(466, "flag_algeria.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(467, "flag_american_samoa.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(468, "flag_andorra.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(469, "flag_angola.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(470, "flag_anguilla.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(471, "flag_antigua_and_barbuda.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(472, "flag_argentina.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(473, "flag_armenia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(474, "flag_aruba.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(475, "flag_australia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(476, "flag_austria.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(477, "flag_azerbaijan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(478, "flag_bahamas.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(479, "flag_bahrain.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(480, "flag_bangladesh.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(481, "flag_barbados.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(482, "flag_belarus.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(483, "flag_belgium.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(484, "flag_belize.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(485, "flag_benin.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(486, "flag_bermuda.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(487, "flag_bhutan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(488, "flag_bolivia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(489, "flag_bosnia_and_herzegovina.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(490, "flag_botswana.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(491, "flag_brazil.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(492, "flag_british_indian_ocean_territory.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(493, "flag_british_virgin_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(494, "flag_brunei.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(495, "flag_bulgaria.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(496, "flag_burkina_faso.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(497, "flag_burma.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(498, "flag_burundi.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(499, "flag_cambodia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(500, "flag_cameroon.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(501, "flag_canada.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(502, "flag_cape_verde.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(503, "flag_cayman_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(504, "flag_central_african_republic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(505, "flag_chad.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(506, "flag_chile.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(507, "flag_china.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(508, "flag_colombia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(509, "flag_comoros.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(510, "flag_congo_democratic_republic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(511, "flag_congo_republic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(512, "flag_cook_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(513, "flag_costa_rica.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(514, "flag_cote_divoire.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(515, "flag_croatia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(516, "flag_cuba.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(517, "flag_cyprus.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(518, "flag_czech_republic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(519, "flag_denmark.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(520, "flag_djibouti.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(521, "flag_dominica.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(522, "flag_dominican_republic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(523, "flag_east_timor.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(524, "flag_egypt.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(525, "flag_el_salvador.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(526, "flag_england.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(527, "flag_equador.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(528, "flag_equatorial_guinea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(529, "flag_eritrea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(530, "flag_estonia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(531, "flag_ethiopia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(532, "flag_eu.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(533, "flag_falkland_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(534, "flag_faroe_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(535, "flag_fiji.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(536, "flag_finland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(537, "flag_france.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(538, "flag_french_polynesia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(539, "flag_gabon.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(540, "flag_gambia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(541, "flag_generic.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(542, "flag_georgia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(543, "flag_germany.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(544, "flag_ghana.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(545, "flag_gibraltar.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(546, "flag_great_britain.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(547, "flag_greece.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(548, "flag_greenland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(549, "flag_grenada.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(550, "flag_guam.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(551, "flag_guatemala.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(552, "flag_guernsey.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(553, "flag_guinea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(554, "flag_guinea_bissau.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(555, "flag_guyana.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(556, "flag_haiti.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(557, "flag_honduras.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(558, "flag_hong_kong.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(559, "flag_hungary.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(560, "flag_iceland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(561, "flag_india.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(562, "flag_indonesia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(563, "flag_iran.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(564, "flag_iraq.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(565, "flag_ireland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(566, "flag_isle_of_man.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(567, "flag_israel.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(568, "flag_italy.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(569, "flag_jamaica.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(570, "flag_japan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(571, "flag_jersey.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(572, "flag_jordan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(573, "flag_kazakhstan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(574, "flag_kenya.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(575, "flag_kiribati.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(576, "flag_kuwait.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(577, "flag_kyrgyzstan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(578, "flag_laos.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(579, "flag_latvia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(580, "flag_lebanon.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(581, "flag_lesotho.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(582, "flag_liberia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(583, "flag_libya.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(584, "flag_liechtenstein.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(585, "flag_lithuania.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(586, "flag_luxembourg.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(587, "flag_macau.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(588, "flag_macedonia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(589, "flag_madagascar.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(590, "flag_malawi.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(591, "flag_malaysia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(592, "flag_maledives.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(593, "flag_mali.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(594, "flag_malta.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(595, "flag_marshall_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(596, "flag_martinique.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(597, "flag_mauretania.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(598, "flag_mauritius.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(599, "flag_mexico.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(600, "flag_micronesia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(601, "flag_moldova.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(602, "flag_monaco.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(603, "flag_mongolia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(604, "flag_montserrat.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(605, "flag_morocco.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(606, "flag_mozambique.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(607, "flag_namibia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(608, "flag_nauru.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(609, "flag_nepal.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(610, "flag_netherlands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(611, "flag_netherlands_antilles.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(612, "flag_new_zealand.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(613, "flag_nicaragua.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(614, "flag_niger.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(615, "flag_nigeria.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(616, "flag_niue.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(617, "flag_norfolk_island.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(618, "flag_north_korea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(619, "flag_northern_mariana_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(620, "flag_norway.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(621, "flag_oman.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(622, "flag_pakistan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(623, "flag_palau.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(624, "flag_panama.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(625, "flag_papua_new_guinea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(626, "flag_paraquay.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(627, "flag_peru.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(628, "flag_philippines.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(629, "flag_pitcairn_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(630, "flag_poland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(631, "flag_portugal.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(632, "flag_puerto_rico.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(633, "flag_qatar.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(634, "flag_romania.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(635, "flag_russia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(636, "flag_rwanda.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(637, "flag_saint_helena.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(638, "flag_saint_kitts_and_nevis.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(639, "flag_saint_lucia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(640, "flag_saint_pierre_and_miquelon.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(641, "flag_saint_vincent_and_the_grenadines.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(642, "flag_samoa.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(643, "flag_san_marino.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(644, "flag_sao_tome_and_principe.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(645, "flag_saudi_arabia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(646, "flag_scotland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(647, "flag_senegal.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(648, "flag_serbia_montenegro.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(649, "flag_seychelles.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(650, "flag_sierra_leone.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(651, "flag_singapore.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(652, "flag_slovakia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(653, "flag_slovenia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(654, "flag_solomon_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(655, "flag_somalia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(656, "flag_south_africa.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(657, "flag_south_georgia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(658, "flag_south_korea.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(659, "flag_spain.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(660, "flag_sri_lanka.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(661, "flag_sudan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(662, "flag_suriname.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(663, "flag_swaziland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(664, "flag_sweden.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(665, "flag_switzerland.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(666, "flag_syria.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(667, "flag_taiwan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(668, "flag_tajikistan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(669, "flag_tanzania.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(670, "flag_thailand.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(671, "flag_tibet.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(672, "flag_togo.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(673, "flag_tonga.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(674, "flag_trinidad_and_tobago.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(675, "flag_tunisia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(676, "flag_turkey.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(677, "flag_turkmenistan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(678, "flag_turks_and_caicos_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(679, "flag_tuvalu.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(680, "flag_uganda.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(681, "flag_ukraine.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(682, "flag_united_arab_emirates.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(683, "flag_uruquay.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(684, "flag_usa.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(685, "flag_uzbekistan.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(686, "flag_vanuatu.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(687, "flag_vatican_city.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(688, "flag_venezuela.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(689, "flag_vietnam.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(690, "flag_virgin_islands.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(691, "flag_wales.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(692, "flag_wallis_and_futuna.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(693, "flag_yemen.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(694, "flag_zambia.png_192DPI");
            this.commonImageListSmall.Images.SetKeyName(695, "flag_zimbabwe.png_192DPI");
            ((System.ComponentModel.ISupportInitialize)(this.commonImageListSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #region OTHERS
        /// <summary>
        /// The list is built in three passes. First the culture scan fills dictFlags, then the
        /// frequent currencies are added in array order, and finally every remaining entry is
        /// added. The visible filter is applied in both adding passes.
        /// </summary>
        private void FillItems()
        {
            // Items is rebuilt from scratch on every call. dictFlags lacks the frequent currencies
            // removed in the previous call, so the culture loop refills them.
            Items.Clear();

            // Create the images-indexes dictionary

            Dictionary<String, int> indexesDict = new Dictionary<string, int>();
            // This maps each image key to its position. If two images shared a key, the later
            // index would win.
            for (int i = 0; i < commonImageListSmall.Images.InnerImages.Count; i++)
                indexesDict[commonImageListSmall.Images.InnerImages[i].Name] = i;

            // Populate the dictionary with CurrencyCode => (image, name) values based on the cultures available

            CurrencyInfo item;

            // The order in which the runtime enumerates the cultures decides which region first
            // claims each shared currency, and so which flag and symbol it gets.
            foreach (System.Globalization.CultureInfo cultureInfo in System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures))
            {
                try
                {
                    // Building a RegionInfo from some culture LCIDs can throw; the catch skips
                    // those cultures.
                    System.Globalization.RegionInfo regionInfo = new System.Globalization.RegionInfo(cultureInfo.LCID);

                    // The first specific culture whose region uses a currency decides that
                    // currency's symbol, long name and flag; later cultures with the same ISO code
                    // are skipped.
                    if (dictFlags.ContainsKey(regionInfo.ISOCurrencySymbol) == false)
                    {
                        // A typical derived name is region "United States", which becomes
                        // "flag_united_states.png". CorrectRegionFlagName later turns that into
                        // "flag_usa.png".
                        CurrencyInfo info = new CurrencyInfo();
                        // Only a region whose currency is EUR reaches here, so the euro gets the
                        // EU flag instead of the flag of whichever euro country is enumerated
                        // first.
                        if (regionInfo.ISOCurrencySymbol == "EUR" && dictFlags.ContainsKey("EUR") == false)
                            info.SetFlagFileName("flag_eu.png");
                        else
                            info.SetFlagFileName("flag_" + regionInfo.EnglishName.ToLowerInvariant().Replace(' ', '_') + ".png");
                        info.SetLongName(regionInfo.CurrencyEnglishName);
                        // Many cultures share symbols such as "$", and interning makes them share
                        // one string instance.
                        info.SetSymbol(String.Intern(regionInfo.CurrencySymbol));
                        dictFlags[regionInfo.ISOCurrencySymbol] = info;
                    }
                }
                catch { }
            }

            // Go through the list of frequent currencies and validate the ones of a (found) corresponding culture info
            foreach (String iso in _frequentCurrencies)
            {
                // An empty visibleItems set means no filter, so every currency is shown.
                if (visibleItems.Any() && !visibleItems.Contains(iso))
                {
                    continue;
                }
                // A frequent code that no culture produced is skipped without an item, except USD,
                // which has the fallback below.
                if (dictFlags.ContainsKey(iso))
                {
                    item = dictFlags[iso];
                    // If building this item throws, the currency is left out, but the removal
                    // below still runs. Until the next FillItems call it is then missing from the
                    // list entirely.
                    try
                    {
                        // For USD this gives "$ (USD)", or "$ (USD) US Dollar" when UseLongNames
                        // is set. The item value is the bare ISO code.
                        string itemText = item.Symbol() + " (" + iso + ")";
                        // UseLongNames is read only while the items are built. Changing it
                        // afterwards has no effect until FillItems runs again.
                        if (UseLongNames)
                        {
                            itemText += " " + item.LongName();
                        }
                        // If no image has this key, the currency is still added, without a flag.
                        int imageIndex;
                        if (indexesDict.TryGetValue(FlagNameCorrection(item.FlagFileName()), out imageIndex))
                            Items.Add(new ImageComboBoxItem(itemText, iso, imageIndex));
                        else
                            Items.Add(new ImageComboBoxItem(itemText, iso));
                    }
                    catch { }
                    // Removing the entry here keeps a frequent currency from being added a second
                    // time by the loop over the remaining currencies.
                    dictFlags.Remove(iso);                          // Remove it from the dict so we don't add it a second time below
                }
                else if (iso == "USD")
                {
                    // This fallback adds USD with its flag only when no culture produced a USD
                    // entry.
                    ImageComboBoxItem usd = new ImageComboBoxItem("$ (USD)", "USD", indexesDict[FlagNameCorrection("flag_united_states.png")]);
                    // The fallback text is fixed and ignores UseLongNames.
                    Items.Add(usd);
                }
            }

            // Add the rest of the currencies

            foreach (String key in dictFlags.Keys)
            {
                // Remaining currencies appear in dictionary enumeration order, after all the
                // frequent ones.
                if (visibleItems.Any() && !visibleItems.Contains(key))
                {
                    continue;
                }
                String itemText;
                item = dictFlags[key];
                itemText = item.Symbol() + " (" + key + ")";
                if (UseLongNames)
                {
                    itemText += " " + item.LongName();
                }
                try
                {
                    int imageIndex = 0;
                    if (indexesDict.TryGetValue(FlagNameCorrection(item.FlagFileName()), out imageIndex))
                        Items.Add(new ImageComboBoxItem(itemText, key, imageIndex));
                    else
                        Items.Add(new ImageComboBoxItem(itemText, key));

                    // CNH is added only when CNY passes the visible filter, and CNH itself is not
                    // checked against visibleItems. If its flag key is missing, the indexer throws
                    // and the catch drops CNH, while the CNY item added just before it stays.
                    if (key == "CNY")
                    {
                        // CNH has no region of its own. It is added right after CNY and reuses
                        // CNY's text and flag.
                        Items.Add(new ImageComboBoxItem(itemText.Replace("CNY", "CNH"), "CNH", indexesDict[FlagNameCorrection(item.FlagFileName())]));
                    }
                }
                catch { }

            }

        }
        #endregion

        /// <summary>
        /// The corrected region name is passed to AppState.ScaleImageName, and the resulting key
        /// must match one from the image collection.
        /// </summary>
        public static string FlagNameCorrection(string flagname)
        {
            // For example, "flag_united_states.png" is first corrected to "flag_usa.png" and only
            // then passed to ScaleImageName.
            return AppState.ScaleImageName(CorrectRegionFlagName(flagname));
        }

        /// <summary>
        /// This maps region-derived names to the keys registered in InitializeComponent. Names with
        /// no case here pass through unchanged, and a missing key leaves the item without a flag or
        /// drops it.
        /// </summary>
        private static string CorrectRegionFlagName(string flagName)
        {
            // Matching is exact and case-sensitive. FillItems lower-cases region names before
            // building these keys, and "flag_eu.png" reaches the default case unchanged.
            switch (flagName)
            {
                case "flag_korea.png":
                    return "flag_south_korea.png";
                case "flag_united_kingdom.png":
                    return "flag_great_britain.png";
                case "flag_islamic_republic_of_pakistan.png":
                    return "flag_pakistan.png";
                case "flag_macedonia_(fyrom).png":
                    return "flag_macedonia.png";
                case "flag_maldives.png":
                    return "flag_maledives.png";
                case "flag_people's_republic_of_china.png":
                    return "flag_china.png";
                case "flag_brunei_darussalam.png":
                    return "flag_brunei.png";
                case "flag_hong_kong_s.a.r..png":
                    return "flag_hong_kong.png";
                case "flag_macao_s.a.r..png":
                    return "flag_macau.png";
                case "flag_republic_of_the_philippines.png":
                    return "flag_philippines.png";
                case "flag_u.a.e..png":
                    return "flag_united_arab_emirates.png";
                case "flag_uruguay.png":
                    return "flag_uruquay.png";
                case "flag_paraguay.png":
                    return "flag_paraquay.png";
                case "flag_serbia.png":
                case "flag_serbia_and_montenegro_(former).png":
                    return "flag_serbia_montenegro.png";
                case "flag_lao_p.d.r..png":
                    return "flag_laos.png";
                case "flag_bolivarian_republic_of_venezuela.png":
                    return "flag_venezuela.png";
                case "flag_hong_kong_sar.png":
                    return "flag_hong_kong.png";
                case "flag_united_states.png":
                    return "flag_usa.png";
                default:
                    return flagName;
            }
        }
    }

}
