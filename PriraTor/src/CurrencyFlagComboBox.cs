/*
 * Builds a currency picker whose items take the ISO currency code as their value. The constructor
 * first loads two flag image collections from resources. It then scans every specific culture's
 * region and collects one entry per currency code, along with its symbol, English name and a flag
 * file name. The preferred codes are added first and all remaining codes after them.
 * NormalizeFlagFile maps each derived flag name onto an image key name, and CreateItem turns that
 * key into an image index that applies to both collections.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

/// <summary>
/// Drop-down whose items carry an ISO currency code as their value. Each item is labelled with the
/// currency's symbol, code and English name, plus a flag image when one matches.
/// </summary>
public sealed class CurrencyFlagComboBox : ImageComboBoxEdit
{
	/// <summary>
	/// The order of this array sets the order at the top of the list. A code that the culture scan
	/// never found is skipped.
	/// </summary>
	private static readonly string[] PreferredCurrencies = new string[]
	{
		"USD",
		"EUR",
		"GBP",
		"CAD",
		"CHF",
		"JPY",
		"AUD",
		"HKD",
		"SEK",
		"NOK",
		"HUF"
	};

	/// <summary>
	/// Keyed by ISO currency code. LoadCurrencies removes each preferred code once its item is
	/// added, so after construction this holds only the non-preferred entries.
	/// </summary>
	private Dictionary<string, CurrencyFlagComboBox.CurrencyEntry> currencies = new Dictionary<string, CurrencyFlagComboBox.CurrencyEntry>();

	/// <summary>
	/// Owns both image collections, which are created with it, so disposing it in Dispose also
	/// releases them.
	/// </summary>
	private System.ComponentModel.IContainer components;

	private RepositoryItemImageComboBox repositoryItem;

	private DevExpress.Utils.ImageCollection smallFlagImages;

	private DevExpress.Utils.ImageCollection largeFlagImages;

	public CurrencyFlagComboBox()
	{
		// InitializeComponent must run first because it creates the image collections assigned
		// below.
		InitializeComponent();
		// Items store a single image index, which is read against whichever collection the editor
		// draws from. Both collections are filled in the same key order, so one index names the
		// same flag in each.
		base.Properties.LargeImages = this.largeFlagImages;
		base.Properties.SmallImages = this.smallFlagImages;
		LoadCurrencies();
	}

	private void LoadCurrencies()
	{
		// Maps each image key name to its index in the small collection. Items store only this
		// index, so both collections must keep the same order.
		Dictionary<string, int> imageIndexes = new Dictionary<string, int>();
		// Index i is the position given to the key by SetKeyName(i, ...) in InitializeComponent.
		// If two images shared a name, the later index would win.
		for (int i = 0; i < ((List<DevExpress.Utils.ImageInfo>)this.smallFlagImages.Images.InnerImages).Count; i++)
		{
			imageIndexes[((List<DevExpress.Utils.ImageInfo>)this.smallFlagImages.Images.InnerImages)[i].Name] = i;
		}
		// Only specific cultures are scanned, because those are tied to a country. Several
		// cultures can share one region, for example two languages of the same country, and the
		// duplicate check below keeps only the first.
		CultureInfo[] cultures = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
		for (int i = 0; i < cultures.Length; i++)
		{
			CultureInfo cultureInfo = cultures[i];
			// Cultures whose RegionInfo cannot be built are skipped silently, so one bad culture
			// does not empty the list.
			try
			{
				// The RegionInfo(int) constructor throws ArgumentException when the LCID has no
				// matching region. The catch below turns that into a skip.
				RegionInfo regionInfo = new RegionInfo(cultureInfo.LCID);
				// The first region seen for a currency wins. Which country's flag a shared
				// currency gets therefore follows the culture enumeration order.
				if (!this.currencies.ContainsKey(regionInfo.ISOCurrencySymbol))
				{
					// All euro regions share one entry with the EU flag, so the flag never depends
					// on which euro country is enumerated first.
					if (regionInfo.ISOCurrencySymbol == "EUR")
					{
						if (!this.currencies.ContainsKey("EUR"))
						{
							CurrencyFlagComboBox.CurrencyEntry entry = new CurrencyFlagComboBox.CurrencyEntry();
							entry.SetFlagFile("flag_eu.png");
							entry.SetCurrencyName(regionInfo.CurrencyEnglishName);
							entry.SetSymbol(regionInfo.CurrencySymbol);
							this.currencies[regionInfo.ISOCurrencySymbol] = entry;
						}
					}
					else
					{
						CurrencyFlagComboBox.CurrencyEntry entry = new CurrencyFlagComboBox.CurrencyEntry();
						// Builds the flag name from the region's English name. For example,
						// "United States" becomes "flag_united_states.png". Names that differ from
						// the image keys are remapped in NormalizeFlagFile.
						entry.SetFlagFile("flag_" + regionInfo.EnglishName.ToLowerInvariant().Replace(' ', '_') + ".png");
						entry.SetCurrencyName(regionInfo.CurrencyEnglishName);
						entry.SetSymbol(regionInfo.CurrencySymbol);
						this.currencies[regionInfo.ISOCurrencySymbol] = entry;
					}
				}
			}
			catch
			{
			}
		}
		// The preferred codes are added before the general loop, so they head the list in array
		// order.
		string[] preferredCurrencies = CurrencyFlagComboBox.PreferredCurrencies;
		for (int i = 0; i < preferredCurrencies.Length; i++)
		{
			string currencyCode = preferredCurrencies[i];
			if (this.currencies.ContainsKey(currencyCode))
			{
				try
				{
					// If building or adding the item throws, the currency is still removed below,
					// so it appears nowhere in the list.
					base.Properties.Items.Add(CreateItem(currencyCode, this.currencies[currencyCode], imageIndexes));
				}
				catch
				{
				}
				// Removing the currency here keeps the second loop from adding it again. A
				// preferred code the system does not know is simply absent.
				this.currencies.Remove(currencyCode);
			}
		}
		// The remaining currencies follow the preferred ones in dictionary enumeration order,
		// which is not sorted.
		foreach (string currencyCode in this.currencies.Keys)
		{
			try
			{
				base.Properties.Items.Add(CreateItem(currencyCode, this.currencies[currencyCode], imageIndexes));
			}
			catch
			{
			}
		}
		// Selects the first item added, which is USD when the system knows it.
		this.SelectedIndex = 0;
	}

	/// <summary>
	/// Example description: "$ (USD) US Dollar". Without a matching image key, the item is created
	/// with no image index.
	/// </summary>
	private ImageComboBoxItem CreateItem(string currencyCode, CurrencyFlagComboBox.CurrencyEntry entry, Dictionary<string, int> imageIndexes)
	{
		// The index found here comes from the small collection's key map, and the large collection
		// uses the same position.
		string key = NormalizeFlagFile(entry.GetFlagFile());
		int value;
		string description = entry.GetSymbol() + " (" + currencyCode + ")";
		description += " ";
		description += entry.GetCurrencyName();
		if (imageIndexes.TryGetValue(key, out value))
		{
			// The currency code becomes the item value, so selecting this item sets the editor's
			// value to a string such as "USD".
			return new ImageComboBoxItem(description, currencyCode, value);
		}
		return new ImageComboBoxItem(description, currencyCode);
	}

	private string NormalizeFlagFile(string fileName)
	{
		string name = fileName;
		// The hash only narrows the candidates, and the string comparison decides. A name not
		// listed here is returned unchanged, and if it is not an image key the item is shown
		// without a flag.
		switch (StringHasher.ComputeFnvHash(name))
		{
		// Maps names derived from region names onto the keys the image collections actually use.
		case 360633547u:
			if (!(name == "flag_macedonia_(fyrom).png"))
			{
				break;
			}
			return "flag_macedonia.png";
		case 2612202939u:
			if (!(name == "flag_korea.png"))
			{
				break;
			}
			return "flag_south_korea.png";
		case 2574323684u:
			if (!(name == "flag_islamic_republic_of_pakistan.png"))
			{
				break;
			}
			return "flag_pakistan.png";
		case 1587585048u:
			if (!(name == "flag_united_kingdom.png"))
			{
				break;
			}
			return "flag_great_britain.png";
		case 3375039324u:
			if (!(name == "flag_maldives.png"))
			{
				break;
			}
			return "flag_maledives.png";
		case 1283561083u:
			if (!(name == "flag_people's_republic_of_china.png"))
			{
				break;
			}
			return "flag_china.png";
		case 4273047428u:
			if (!(name == "flag_brunei_darussalam.png"))
			{
				break;
			}
			return "flag_brunei.png";
		// The two spellings produce different hashes, so both labels lead to the same comparison.
		// Either name ends at the one key "flag_hong_kong.png".
		case 138782980u:
		case 1337828064u:
			if (name == "flag_hong_kong_s.a.r..png" || name == "flag_hong_kong_s.a.r.png")
			{
				return "flag_hong_kong.png";
			}
			break;
		case 3583594435u:
			if (!(name == "flag_macao_s.a.r..png"))
			{
				break;
			}
			return "flag_macau.png";
		case 3893685513u:
			if (!(name == "flag_republic_of_the_philippines.png"))
			{
				break;
			}
			return "flag_philippines.png";
		case 1242809858u:
			if (!(name == "flag_u.a.e..png"))
			{
				break;
			}
			return "flag_united_arab_emirates.png";
		// This maps onto the key spelling used in the image collections, so "flag_uruguay.png"
		// returns "flag_uruquay.png", which is key 219.
		case 1444279453u:
			if (!(name == "flag_uruguay.png"))
			{
				break;
			}
			return "flag_uruquay.png";
		case 841831037u:
			if (!(name == "flag_paraguay.png"))
			{
				break;
			}
			return "flag_paraquay.png";
		// Both the current and the former region name map to the single key
		// "flag_serbia_montenegro.png", key 184.
		case 1299010687u:
		case 1332061541u:
			if (name == "flag_serbia.png" || name == "flag_serbia_and_montenegro_(former).png")
			{
				return "flag_serbia_montenegro.png";
			}
			break;
		case 2780761088u:
			if (!(name == "flag_lao_p.d.r..png"))
			{
				break;
			}
			return "flag_laos.png";
		case 1227079353u:
			if (!(name == "flag_bolivarian_republic_of_venezuela.png"))
			{
				break;
			}
			return "flag_venezuela.png";
		}
		return fileName;
	}

	/// <summary>
	/// Disposing components also disposes both image collections, and base.Dispose runs in every
	/// case.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Image data comes from resource streams, and key names are then assigned by position, 0
	/// through 231, in identical order for both collections. The large set is sized to 32 by 32
	/// pixels. The BeginInit and EndInit calls bracket the setup so each component applies its
	/// settings as a whole.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(CurrencyFlagComboBox));
		this.repositoryItem = new RepositoryItemImageComboBox();
		this.smallFlagImages = new DevExpress.Utils.ImageCollection(this.components);
		this.largeFlagImages = new DevExpress.Utils.ImageCollection(this.components);
		((System.ComponentModel.ISupportInitialize)this.repositoryItem).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.smallFlagImages).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.largeFlagImages).BeginInit();
		base.SuspendLayout();
		this.repositoryItem.Buttons.AddRange(new EditorButton[]
		{
			new EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
		});
		this.repositoryItem.Name = "fProperties";
		this.smallFlagImages.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)componentResourceManager.GetObject("imageCollectionSmallFlags1.ImageStream");
		this.smallFlagImages.Images.SetKeyName(0, "flag_afghanistan.png");
		this.smallFlagImages.Images.SetKeyName(1, "flag_albania.png");
		this.smallFlagImages.Images.SetKeyName(2, "flag_algeria.png");
		this.smallFlagImages.Images.SetKeyName(3, "flag_american_samoa.png");
		this.smallFlagImages.Images.SetKeyName(4, "flag_andorra.png");
		this.smallFlagImages.Images.SetKeyName(5, "flag_angola.png");
		this.smallFlagImages.Images.SetKeyName(6, "flag_anguilla.png");
		this.smallFlagImages.Images.SetKeyName(7, "flag_antigua_and_barbuda.png");
		this.smallFlagImages.Images.SetKeyName(8, "flag_argentina.png");
		this.smallFlagImages.Images.SetKeyName(9, "flag_armenia.png");
		this.smallFlagImages.Images.SetKeyName(10, "flag_aruba.png");
		this.smallFlagImages.Images.SetKeyName(11, "flag_australia.png");
		this.smallFlagImages.Images.SetKeyName(12, "flag_austria.png");
		this.smallFlagImages.Images.SetKeyName(13, "flag_azerbaijan.png");
		this.smallFlagImages.Images.SetKeyName(14, "flag_bahamas.png");
		this.smallFlagImages.Images.SetKeyName(15, "flag_bahrain.png");
		this.smallFlagImages.Images.SetKeyName(16, "flag_bangladesh.png");
		this.smallFlagImages.Images.SetKeyName(17, "flag_barbados.png");
		this.smallFlagImages.Images.SetKeyName(18, "flag_belarus.png");
		this.smallFlagImages.Images.SetKeyName(19, "flag_belgium.png");
		this.smallFlagImages.Images.SetKeyName(20, "flag_belize.png");
		this.smallFlagImages.Images.SetKeyName(21, "flag_benin.png");
		this.smallFlagImages.Images.SetKeyName(22, "flag_bermuda.png");
		this.smallFlagImages.Images.SetKeyName(23, "flag_bhutan.png");
		this.smallFlagImages.Images.SetKeyName(24, "flag_bolivia.png");
		this.smallFlagImages.Images.SetKeyName(25, "flag_bosnia_and_herzegovina.png");
		this.smallFlagImages.Images.SetKeyName(26, "flag_botswana.png");
		this.smallFlagImages.Images.SetKeyName(27, "flag_brazil.png");
		this.smallFlagImages.Images.SetKeyName(28, "flag_british_indian_ocean_territory.png");
		this.smallFlagImages.Images.SetKeyName(29, "flag_british_virgin_islands.png");
		this.smallFlagImages.Images.SetKeyName(30, "flag_brunei.png");
		this.smallFlagImages.Images.SetKeyName(31, "flag_bulgaria.png");
		this.smallFlagImages.Images.SetKeyName(32, "flag_burkina_faso.png");
		this.smallFlagImages.Images.SetKeyName(33, "flag_burma.png");
		this.smallFlagImages.Images.SetKeyName(34, "flag_burundi.png");
		this.smallFlagImages.Images.SetKeyName(35, "flag_cambodia.png");
		this.smallFlagImages.Images.SetKeyName(36, "flag_cameroon.png");
		this.smallFlagImages.Images.SetKeyName(37, "flag_canada.png");
		this.smallFlagImages.Images.SetKeyName(38, "flag_cape_verde.png");
		this.smallFlagImages.Images.SetKeyName(39, "flag_cayman_islands.png");
		this.smallFlagImages.Images.SetKeyName(40, "flag_central_african_republic.png");
		this.smallFlagImages.Images.SetKeyName(41, "flag_chad.png");
		this.smallFlagImages.Images.SetKeyName(42, "flag_chile.png");
		this.smallFlagImages.Images.SetKeyName(43, "flag_china.png");
		this.smallFlagImages.Images.SetKeyName(44, "flag_colombia.png");
		this.smallFlagImages.Images.SetKeyName(45, "flag_comoros.png");
		this.smallFlagImages.Images.SetKeyName(46, "flag_congo_democratic_republic.png");
		this.smallFlagImages.Images.SetKeyName(47, "flag_congo_republic.png");
		this.smallFlagImages.Images.SetKeyName(48, "flag_cook_islands.png");
		this.smallFlagImages.Images.SetKeyName(49, "flag_costa_rica.png");
		this.smallFlagImages.Images.SetKeyName(50, "flag_cote_divoire.png");
		this.smallFlagImages.Images.SetKeyName(51, "flag_croatia.png");
		this.smallFlagImages.Images.SetKeyName(52, "flag_cuba.png");
		this.smallFlagImages.Images.SetKeyName(53, "flag_cyprus.png");
		this.smallFlagImages.Images.SetKeyName(54, "flag_czech_republic.png");
		this.smallFlagImages.Images.SetKeyName(55, "flag_denmark.png");
		this.smallFlagImages.Images.SetKeyName(56, "flag_djibouti.png");
		this.smallFlagImages.Images.SetKeyName(57, "flag_dominica.png");
		this.smallFlagImages.Images.SetKeyName(58, "flag_dominican_republic.png");
		this.smallFlagImages.Images.SetKeyName(59, "flag_east_timor.png");
		this.smallFlagImages.Images.SetKeyName(60, "flag_egypt.png");
		this.smallFlagImages.Images.SetKeyName(61, "flag_el_salvador.png");
		this.smallFlagImages.Images.SetKeyName(62, "flag_england.png");
		this.smallFlagImages.Images.SetKeyName(63, "flag_equador.png");
		this.smallFlagImages.Images.SetKeyName(64, "flag_equatorial_guinea.png");
		this.smallFlagImages.Images.SetKeyName(65, "flag_eritrea.png");
		this.smallFlagImages.Images.SetKeyName(66, "flag_estonia.png");
		this.smallFlagImages.Images.SetKeyName(67, "flag_ethiopia.png");
		this.smallFlagImages.Images.SetKeyName(68, "flag_eu.png");
		this.smallFlagImages.Images.SetKeyName(69, "flag_falkland_islands.png");
		this.smallFlagImages.Images.SetKeyName(70, "flag_faroe_islands.png");
		this.smallFlagImages.Images.SetKeyName(71, "flag_fiji.png");
		this.smallFlagImages.Images.SetKeyName(72, "flag_finland.png");
		this.smallFlagImages.Images.SetKeyName(73, "flag_france.png");
		this.smallFlagImages.Images.SetKeyName(74, "flag_french_polynesia.png");
		this.smallFlagImages.Images.SetKeyName(75, "flag_gabon.png");
		this.smallFlagImages.Images.SetKeyName(76, "flag_gambia.png");
		this.smallFlagImages.Images.SetKeyName(77, "flag_generic.png");
		this.smallFlagImages.Images.SetKeyName(78, "flag_georgia.png");
		this.smallFlagImages.Images.SetKeyName(79, "flag_germany.png");
		this.smallFlagImages.Images.SetKeyName(80, "flag_ghana.png");
		this.smallFlagImages.Images.SetKeyName(81, "flag_gibraltar.png");
		this.smallFlagImages.Images.SetKeyName(82, "flag_great_britain.png");
		this.smallFlagImages.Images.SetKeyName(83, "flag_greece.png");
		this.smallFlagImages.Images.SetKeyName(84, "flag_greenland.png");
		this.smallFlagImages.Images.SetKeyName(85, "flag_grenada.png");
		this.smallFlagImages.Images.SetKeyName(86, "flag_guam.png");
		this.smallFlagImages.Images.SetKeyName(87, "flag_guatemala.png");
		this.smallFlagImages.Images.SetKeyName(88, "flag_guernsey.png");
		this.smallFlagImages.Images.SetKeyName(89, "flag_guinea.png");
		this.smallFlagImages.Images.SetKeyName(90, "flag_guinea_bissau.png");
		this.smallFlagImages.Images.SetKeyName(91, "flag_guyana.png");
		this.smallFlagImages.Images.SetKeyName(92, "flag_haiti.png");
		this.smallFlagImages.Images.SetKeyName(93, "flag_honduras.png");
		this.smallFlagImages.Images.SetKeyName(94, "flag_hong_kong.png");
		this.smallFlagImages.Images.SetKeyName(95, "flag_hungary.png");
		this.smallFlagImages.Images.SetKeyName(96, "flag_iceland.png");
		this.smallFlagImages.Images.SetKeyName(97, "flag_india.png");
		this.smallFlagImages.Images.SetKeyName(98, "flag_indonesia.png");
		this.smallFlagImages.Images.SetKeyName(99, "flag_iran.png");
		this.smallFlagImages.Images.SetKeyName(100, "flag_iraq.png");
		this.smallFlagImages.Images.SetKeyName(101, "flag_ireland.png");
		this.smallFlagImages.Images.SetKeyName(102, "flag_isle_of_man.png");
		this.smallFlagImages.Images.SetKeyName(103, "flag_israel.png");
		this.smallFlagImages.Images.SetKeyName(104, "flag_italy.png");
		this.smallFlagImages.Images.SetKeyName(105, "flag_jamaica.png");
		this.smallFlagImages.Images.SetKeyName(106, "flag_japan.png");
		this.smallFlagImages.Images.SetKeyName(107, "flag_jersey.png");
		this.smallFlagImages.Images.SetKeyName(108, "flag_jordan.png");
		this.smallFlagImages.Images.SetKeyName(109, "flag_kazakhstan.png");
		this.smallFlagImages.Images.SetKeyName(110, "flag_kenya.png");
		this.smallFlagImages.Images.SetKeyName(111, "flag_kiribati.png");
		this.smallFlagImages.Images.SetKeyName(112, "flag_kuwait.png");
		this.smallFlagImages.Images.SetKeyName(113, "flag_kyrgyzstan.png");
		this.smallFlagImages.Images.SetKeyName(114, "flag_laos.png");
		this.smallFlagImages.Images.SetKeyName(115, "flag_latvia.png");
		this.smallFlagImages.Images.SetKeyName(116, "flag_lebanon.png");
		this.smallFlagImages.Images.SetKeyName(117, "flag_lesotho.png");
		this.smallFlagImages.Images.SetKeyName(118, "flag_liberia.png");
		this.smallFlagImages.Images.SetKeyName(119, "flag_libya.png");
		this.smallFlagImages.Images.SetKeyName(120, "flag_liechtenstein.png");
		this.smallFlagImages.Images.SetKeyName(121, "flag_lithuania.png");
		this.smallFlagImages.Images.SetKeyName(122, "flag_luxembourg.png");
		this.smallFlagImages.Images.SetKeyName(123, "flag_macau.png");
		this.smallFlagImages.Images.SetKeyName(124, "flag_macedonia.png");
		this.smallFlagImages.Images.SetKeyName(125, "flag_madagascar.png");
		this.smallFlagImages.Images.SetKeyName(126, "flag_malawi.png");
		this.smallFlagImages.Images.SetKeyName(127, "flag_malaysia.png");
		this.smallFlagImages.Images.SetKeyName(128, "flag_maledives.png");
		this.smallFlagImages.Images.SetKeyName(129, "flag_mali.png");
		this.smallFlagImages.Images.SetKeyName(130, "flag_malta.png");
		this.smallFlagImages.Images.SetKeyName(131, "flag_marshall_islands.png");
		this.smallFlagImages.Images.SetKeyName(132, "flag_martinique.png");
		this.smallFlagImages.Images.SetKeyName(133, "flag_mauretania.png");
		this.smallFlagImages.Images.SetKeyName(134, "flag_mauritius.png");
		this.smallFlagImages.Images.SetKeyName(135, "flag_mexico.png");
		this.smallFlagImages.Images.SetKeyName(136, "flag_micronesia.png");
		this.smallFlagImages.Images.SetKeyName(137, "flag_moldova.png");
		this.smallFlagImages.Images.SetKeyName(138, "flag_monaco.png");
		this.smallFlagImages.Images.SetKeyName(139, "flag_mongolia.png");
		this.smallFlagImages.Images.SetKeyName(140, "flag_montserrat.png");
		this.smallFlagImages.Images.SetKeyName(141, "flag_morocco.png");
		this.smallFlagImages.Images.SetKeyName(142, "flag_mozambique.png");
		this.smallFlagImages.Images.SetKeyName(143, "flag_namibia.png");
		this.smallFlagImages.Images.SetKeyName(144, "flag_nauru.png");
		this.smallFlagImages.Images.SetKeyName(145, "flag_nepal.png");
		this.smallFlagImages.Images.SetKeyName(146, "flag_netherlands.png");
		this.smallFlagImages.Images.SetKeyName(147, "flag_netherlands_antilles.png");
		this.smallFlagImages.Images.SetKeyName(148, "flag_new_zealand.png");
		this.smallFlagImages.Images.SetKeyName(149, "flag_nicaragua.png");
		this.smallFlagImages.Images.SetKeyName(150, "flag_niger.png");
		this.smallFlagImages.Images.SetKeyName(151, "flag_nigeria.png");
		this.smallFlagImages.Images.SetKeyName(152, "flag_niue.png");
		this.smallFlagImages.Images.SetKeyName(153, "flag_norfolk_island.png");
		this.smallFlagImages.Images.SetKeyName(154, "flag_north_korea.png");
		this.smallFlagImages.Images.SetKeyName(155, "flag_northern_mariana_islands.png");
		this.smallFlagImages.Images.SetKeyName(156, "flag_norway.png");
		this.smallFlagImages.Images.SetKeyName(157, "flag_oman.png");
		this.smallFlagImages.Images.SetKeyName(158, "flag_pakistan.png");
		this.smallFlagImages.Images.SetKeyName(159, "flag_palau.png");
		this.smallFlagImages.Images.SetKeyName(160, "flag_panama.png");
		this.smallFlagImages.Images.SetKeyName(161, "flag_papua_new_guinea.png");
		this.smallFlagImages.Images.SetKeyName(162, "flag_paraquay.png");
		this.smallFlagImages.Images.SetKeyName(163, "flag_peru.png");
		this.smallFlagImages.Images.SetKeyName(164, "flag_philippines.png");
		this.smallFlagImages.Images.SetKeyName(165, "flag_pitcairn_islands.png");
		this.smallFlagImages.Images.SetKeyName(166, "flag_poland.png");
		this.smallFlagImages.Images.SetKeyName(167, "flag_portugal.png");
		this.smallFlagImages.Images.SetKeyName(168, "flag_puerto_rico.png");
		this.smallFlagImages.Images.SetKeyName(169, "flag_qatar.png");
		this.smallFlagImages.Images.SetKeyName(170, "flag_romania.png");
		this.smallFlagImages.Images.SetKeyName(171, "flag_russia.png");
		this.smallFlagImages.Images.SetKeyName(172, "flag_rwanda.png");
		this.smallFlagImages.Images.SetKeyName(173, "flag_saint_helena.png");
		this.smallFlagImages.Images.SetKeyName(174, "flag_saint_kitts_and_nevis.png");
		this.smallFlagImages.Images.SetKeyName(175, "flag_saint_lucia.png");
		this.smallFlagImages.Images.SetKeyName(176, "flag_saint_pierre_and_miquelon.png");
		this.smallFlagImages.Images.SetKeyName(177, "flag_saint_vincent_and_the_grenadines.png");
		this.smallFlagImages.Images.SetKeyName(178, "flag_samoa.png");
		this.smallFlagImages.Images.SetKeyName(179, "flag_san_marino.png");
		this.smallFlagImages.Images.SetKeyName(180, "flag_sao_tome_and_principe.png");
		this.smallFlagImages.Images.SetKeyName(181, "flag_saudi_arabia.png");
		this.smallFlagImages.Images.SetKeyName(182, "flag_scotland.png");
		this.smallFlagImages.Images.SetKeyName(183, "flag_senegal.png");
		this.smallFlagImages.Images.SetKeyName(184, "flag_serbia_montenegro.png");
		this.smallFlagImages.Images.SetKeyName(185, "flag_seychelles.png");
		this.smallFlagImages.Images.SetKeyName(186, "flag_sierra_leone.png");
		this.smallFlagImages.Images.SetKeyName(187, "flag_singapore.png");
		this.smallFlagImages.Images.SetKeyName(188, "flag_slovakia.png");
		this.smallFlagImages.Images.SetKeyName(189, "flag_slovenia.png");
		this.smallFlagImages.Images.SetKeyName(190, "flag_solomon_islands.png");
		this.smallFlagImages.Images.SetKeyName(191, "flag_somalia.png");
		this.smallFlagImages.Images.SetKeyName(192, "flag_south_africa.png");
		this.smallFlagImages.Images.SetKeyName(193, "flag_south_georgia.png");
		this.smallFlagImages.Images.SetKeyName(194, "flag_south_korea.png");
		this.smallFlagImages.Images.SetKeyName(195, "flag_spain.png");
		this.smallFlagImages.Images.SetKeyName(196, "flag_sri_lanka.png");
		this.smallFlagImages.Images.SetKeyName(197, "flag_sudan.png");
		this.smallFlagImages.Images.SetKeyName(198, "flag_suriname.png");
		this.smallFlagImages.Images.SetKeyName(199, "flag_swaziland.png");
		this.smallFlagImages.Images.SetKeyName(200, "flag_sweden.png");
		this.smallFlagImages.Images.SetKeyName(201, "flag_switzerland.png");
		this.smallFlagImages.Images.SetKeyName(202, "flag_syria.png");
		this.smallFlagImages.Images.SetKeyName(203, "flag_taiwan.png");
		this.smallFlagImages.Images.SetKeyName(204, "flag_tajikistan.png");
		this.smallFlagImages.Images.SetKeyName(205, "flag_tanzania.png");
		this.smallFlagImages.Images.SetKeyName(206, "flag_thailand.png");
		this.smallFlagImages.Images.SetKeyName(207, "flag_tibet.png");
		this.smallFlagImages.Images.SetKeyName(208, "flag_togo.png");
		this.smallFlagImages.Images.SetKeyName(209, "flag_tonga.png");
		this.smallFlagImages.Images.SetKeyName(210, "flag_trinidad_and_tobago.png");
		this.smallFlagImages.Images.SetKeyName(211, "flag_tunisia.png");
		this.smallFlagImages.Images.SetKeyName(212, "flag_turkey.png");
		this.smallFlagImages.Images.SetKeyName(213, "flag_turkmenistan.png");
		this.smallFlagImages.Images.SetKeyName(214, "flag_turks_and_caicos_islands.png");
		this.smallFlagImages.Images.SetKeyName(215, "flag_tuvalu.png");
		this.smallFlagImages.Images.SetKeyName(216, "flag_uganda.png");
		this.smallFlagImages.Images.SetKeyName(217, "flag_ukraine.png");
		this.smallFlagImages.Images.SetKeyName(218, "flag_united_arab_emirates.png");
		this.smallFlagImages.Images.SetKeyName(219, "flag_uruquay.png");
		this.smallFlagImages.Images.SetKeyName(220, "flag_united_states.png");
		this.smallFlagImages.Images.SetKeyName(221, "flag_uzbekistan.png");
		this.smallFlagImages.Images.SetKeyName(222, "flag_vanuatu.png");
		this.smallFlagImages.Images.SetKeyName(223, "flag_vatican_city.png");
		this.smallFlagImages.Images.SetKeyName(224, "flag_venezuela.png");
		this.smallFlagImages.Images.SetKeyName(225, "flag_vietnam.png");
		this.smallFlagImages.Images.SetKeyName(226, "flag_virgin_islands.png");
		this.smallFlagImages.Images.SetKeyName(227, "flag_wales.png");
		this.smallFlagImages.Images.SetKeyName(228, "flag_wallis_and_futuna.png");
		this.smallFlagImages.Images.SetKeyName(229, "flag_yemen.png");
		this.smallFlagImages.Images.SetKeyName(230, "flag_zambia.png");
		this.smallFlagImages.Images.SetKeyName(231, "flag_zimbabwe.png");
		this.largeFlagImages.ImageSize = new Size(32, 32);
		this.largeFlagImages.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)componentResourceManager.GetObject("imageCollectionLargeFlags1.ImageStream");
		this.largeFlagImages.Images.SetKeyName(0, "flag_afghanistan.png");
		this.largeFlagImages.Images.SetKeyName(1, "flag_albania.png");
		this.largeFlagImages.Images.SetKeyName(2, "flag_algeria.png");
		this.largeFlagImages.Images.SetKeyName(3, "flag_american_samoa.png");
		this.largeFlagImages.Images.SetKeyName(4, "flag_andorra.png");
		this.largeFlagImages.Images.SetKeyName(5, "flag_angola.png");
		this.largeFlagImages.Images.SetKeyName(6, "flag_anguilla.png");
		this.largeFlagImages.Images.SetKeyName(7, "flag_antigua_and_barbuda.png");
		this.largeFlagImages.Images.SetKeyName(8, "flag_argentina.png");
		this.largeFlagImages.Images.SetKeyName(9, "flag_armenia.png");
		this.largeFlagImages.Images.SetKeyName(10, "flag_aruba.png");
		this.largeFlagImages.Images.SetKeyName(11, "flag_australia.png");
		this.largeFlagImages.Images.SetKeyName(12, "flag_austria.png");
		this.largeFlagImages.Images.SetKeyName(13, "flag_azerbaijan.png");
		this.largeFlagImages.Images.SetKeyName(14, "flag_bahamas.png");
		this.largeFlagImages.Images.SetKeyName(15, "flag_bahrain.png");
		this.largeFlagImages.Images.SetKeyName(16, "flag_bangladesh.png");
		this.largeFlagImages.Images.SetKeyName(17, "flag_barbados.png");
		this.largeFlagImages.Images.SetKeyName(18, "flag_belarus.png");
		this.largeFlagImages.Images.SetKeyName(19, "flag_belgium.png");
		this.largeFlagImages.Images.SetKeyName(20, "flag_belize.png");
		this.largeFlagImages.Images.SetKeyName(21, "flag_benin.png");
		this.largeFlagImages.Images.SetKeyName(22, "flag_bermuda.png");
		this.largeFlagImages.Images.SetKeyName(23, "flag_bhutan.png");
		this.largeFlagImages.Images.SetKeyName(24, "flag_bolivia.png");
		this.largeFlagImages.Images.SetKeyName(25, "flag_bosnia_and_herzegovina.png");
		this.largeFlagImages.Images.SetKeyName(26, "flag_botswana.png");
		this.largeFlagImages.Images.SetKeyName(27, "flag_brazil.png");
		this.largeFlagImages.Images.SetKeyName(28, "flag_british_indian_ocean_territory.png");
		this.largeFlagImages.Images.SetKeyName(29, "flag_british_virgin_islands.png");
		this.largeFlagImages.Images.SetKeyName(30, "flag_brunei.png");
		this.largeFlagImages.Images.SetKeyName(31, "flag_bulgaria.png");
		this.largeFlagImages.Images.SetKeyName(32, "flag_burkina_faso.png");
		this.largeFlagImages.Images.SetKeyName(33, "flag_burma.png");
		this.largeFlagImages.Images.SetKeyName(34, "flag_burundi.png");
		this.largeFlagImages.Images.SetKeyName(35, "flag_cambodia.png");
		this.largeFlagImages.Images.SetKeyName(36, "flag_cameroon.png");
		this.largeFlagImages.Images.SetKeyName(37, "flag_canada.png");
		this.largeFlagImages.Images.SetKeyName(38, "flag_cape_verde.png");
		this.largeFlagImages.Images.SetKeyName(39, "flag_cayman_islands.png");
		this.largeFlagImages.Images.SetKeyName(40, "flag_central_african_republic.png");
		this.largeFlagImages.Images.SetKeyName(41, "flag_chad.png");
		this.largeFlagImages.Images.SetKeyName(42, "flag_chile.png");
		this.largeFlagImages.Images.SetKeyName(43, "flag_china.png");
		this.largeFlagImages.Images.SetKeyName(44, "flag_colombia.png");
		this.largeFlagImages.Images.SetKeyName(45, "flag_comoros.png");
		this.largeFlagImages.Images.SetKeyName(46, "flag_congo_democratic_republic.png");
		this.largeFlagImages.Images.SetKeyName(47, "flag_congo_republic.png");
		this.largeFlagImages.Images.SetKeyName(48, "flag_cook_islands.png");
		this.largeFlagImages.Images.SetKeyName(49, "flag_costa_rica.png");
		this.largeFlagImages.Images.SetKeyName(50, "flag_cote_divoire.png");
		this.largeFlagImages.Images.SetKeyName(51, "flag_croatia.png");
		this.largeFlagImages.Images.SetKeyName(52, "flag_cuba.png");
		this.largeFlagImages.Images.SetKeyName(53, "flag_cyprus.png");
		this.largeFlagImages.Images.SetKeyName(54, "flag_czech_republic.png");
		this.largeFlagImages.Images.SetKeyName(55, "flag_denmark.png");
		this.largeFlagImages.Images.SetKeyName(56, "flag_djibouti.png");
		this.largeFlagImages.Images.SetKeyName(57, "flag_dominica.png");
		this.largeFlagImages.Images.SetKeyName(58, "flag_dominican_republic.png");
		this.largeFlagImages.Images.SetKeyName(59, "flag_east_timor.png");
		this.largeFlagImages.Images.SetKeyName(60, "flag_egypt.png");
		this.largeFlagImages.Images.SetKeyName(61, "flag_el_salvador.png");
		this.largeFlagImages.Images.SetKeyName(62, "flag_england.png");
		this.largeFlagImages.Images.SetKeyName(63, "flag_equador.png");
		this.largeFlagImages.Images.SetKeyName(64, "flag_equatorial_guinea.png");
		this.largeFlagImages.Images.SetKeyName(65, "flag_eritrea.png");
		this.largeFlagImages.Images.SetKeyName(66, "flag_estonia.png");
		this.largeFlagImages.Images.SetKeyName(67, "flag_ethiopia.png");
		this.largeFlagImages.Images.SetKeyName(68, "flag_eu.png");
		this.largeFlagImages.Images.SetKeyName(69, "flag_falkland_islands.png");
		this.largeFlagImages.Images.SetKeyName(70, "flag_faroe_islands.png");
		this.largeFlagImages.Images.SetKeyName(71, "flag_fiji.png");
		this.largeFlagImages.Images.SetKeyName(72, "flag_finland.png");
		this.largeFlagImages.Images.SetKeyName(73, "flag_france.png");
		this.largeFlagImages.Images.SetKeyName(74, "flag_french_polynesia.png");
		this.largeFlagImages.Images.SetKeyName(75, "flag_gabon.png");
		this.largeFlagImages.Images.SetKeyName(76, "flag_gambia.png");
		this.largeFlagImages.Images.SetKeyName(77, "flag_generic.png");
		this.largeFlagImages.Images.SetKeyName(78, "flag_georgia.png");
		this.largeFlagImages.Images.SetKeyName(79, "flag_germany.png");
		this.largeFlagImages.Images.SetKeyName(80, "flag_ghana.png");
		this.largeFlagImages.Images.SetKeyName(81, "flag_gibraltar.png");
		this.largeFlagImages.Images.SetKeyName(82, "flag_great_britain.png");
		this.largeFlagImages.Images.SetKeyName(83, "flag_greece.png");
		this.largeFlagImages.Images.SetKeyName(84, "flag_greenland.png");
		this.largeFlagImages.Images.SetKeyName(85, "flag_grenada.png");
		this.largeFlagImages.Images.SetKeyName(86, "flag_guam.png");
		this.largeFlagImages.Images.SetKeyName(87, "flag_guatemala.png");
		this.largeFlagImages.Images.SetKeyName(88, "flag_guernsey.png");
		this.largeFlagImages.Images.SetKeyName(89, "flag_guinea.png");
		this.largeFlagImages.Images.SetKeyName(90, "flag_guinea_bissau.png");
		this.largeFlagImages.Images.SetKeyName(91, "flag_guyana.png");
		this.largeFlagImages.Images.SetKeyName(92, "flag_haiti.png");
		this.largeFlagImages.Images.SetKeyName(93, "flag_honduras.png");
		this.largeFlagImages.Images.SetKeyName(94, "flag_hong_kong.png");
		this.largeFlagImages.Images.SetKeyName(95, "flag_hungary.png");
		this.largeFlagImages.Images.SetKeyName(96, "flag_iceland.png");
		this.largeFlagImages.Images.SetKeyName(97, "flag_india.png");
		this.largeFlagImages.Images.SetKeyName(98, "flag_indonesia.png");
		this.largeFlagImages.Images.SetKeyName(99, "flag_iran.png");
		this.largeFlagImages.Images.SetKeyName(100, "flag_iraq.png");
		this.largeFlagImages.Images.SetKeyName(101, "flag_ireland.png");
		this.largeFlagImages.Images.SetKeyName(102, "flag_isle_of_man.png");
		this.largeFlagImages.Images.SetKeyName(103, "flag_israel.png");
		this.largeFlagImages.Images.SetKeyName(104, "flag_italy.png");
		this.largeFlagImages.Images.SetKeyName(105, "flag_jamaica.png");
		this.largeFlagImages.Images.SetKeyName(106, "flag_japan.png");
		this.largeFlagImages.Images.SetKeyName(107, "flag_jersey.png");
		this.largeFlagImages.Images.SetKeyName(108, "flag_jordan.png");
		this.largeFlagImages.Images.SetKeyName(109, "flag_kazakhstan.png");
		this.largeFlagImages.Images.SetKeyName(110, "flag_kenya.png");
		this.largeFlagImages.Images.SetKeyName(111, "flag_kiribati.png");
		this.largeFlagImages.Images.SetKeyName(112, "flag_kuwait.png");
		this.largeFlagImages.Images.SetKeyName(113, "flag_kyrgyzstan.png");
		this.largeFlagImages.Images.SetKeyName(114, "flag_laos.png");
		this.largeFlagImages.Images.SetKeyName(115, "flag_latvia.png");
		this.largeFlagImages.Images.SetKeyName(116, "flag_lebanon.png");
		this.largeFlagImages.Images.SetKeyName(117, "flag_lesotho.png");
		this.largeFlagImages.Images.SetKeyName(118, "flag_liberia.png");
		this.largeFlagImages.Images.SetKeyName(119, "flag_libya.png");
		this.largeFlagImages.Images.SetKeyName(120, "flag_liechtenstein.png");
		this.largeFlagImages.Images.SetKeyName(121, "flag_lithuania.png");
		this.largeFlagImages.Images.SetKeyName(122, "flag_luxembourg.png");
		this.largeFlagImages.Images.SetKeyName(123, "flag_macau.png");
		this.largeFlagImages.Images.SetKeyName(124, "flag_macedonia.png");
		this.largeFlagImages.Images.SetKeyName(125, "flag_madagascar.png");
		this.largeFlagImages.Images.SetKeyName(126, "flag_malawi.png");
		this.largeFlagImages.Images.SetKeyName(127, "flag_malaysia.png");
		this.largeFlagImages.Images.SetKeyName(128, "flag_maledives.png");
		this.largeFlagImages.Images.SetKeyName(129, "flag_mali.png");
		this.largeFlagImages.Images.SetKeyName(130, "flag_malta.png");
		this.largeFlagImages.Images.SetKeyName(131, "flag_marshall_islands.png");
		this.largeFlagImages.Images.SetKeyName(132, "flag_martinique.png");
		this.largeFlagImages.Images.SetKeyName(133, "flag_mauretania.png");
		this.largeFlagImages.Images.SetKeyName(134, "flag_mauritius.png");
		this.largeFlagImages.Images.SetKeyName(135, "flag_mexico.png");
		this.largeFlagImages.Images.SetKeyName(136, "flag_micronesia.png");
		this.largeFlagImages.Images.SetKeyName(137, "flag_moldova.png");
		this.largeFlagImages.Images.SetKeyName(138, "flag_monaco.png");
		this.largeFlagImages.Images.SetKeyName(139, "flag_mongolia.png");
		this.largeFlagImages.Images.SetKeyName(140, "flag_montserrat.png");
		this.largeFlagImages.Images.SetKeyName(141, "flag_morocco.png");
		this.largeFlagImages.Images.SetKeyName(142, "flag_mozambique.png");
		this.largeFlagImages.Images.SetKeyName(143, "flag_namibia.png");
		this.largeFlagImages.Images.SetKeyName(144, "flag_nauru.png");
		this.largeFlagImages.Images.SetKeyName(145, "flag_nepal.png");
		this.largeFlagImages.Images.SetKeyName(146, "flag_netherlands.png");
		this.largeFlagImages.Images.SetKeyName(147, "flag_netherlands_antilles.png");
		this.largeFlagImages.Images.SetKeyName(148, "flag_new_zealand.png");
		this.largeFlagImages.Images.SetKeyName(149, "flag_nicaragua.png");
		this.largeFlagImages.Images.SetKeyName(150, "flag_niger.png");
		this.largeFlagImages.Images.SetKeyName(151, "flag_nigeria.png");
		this.largeFlagImages.Images.SetKeyName(152, "flag_niue.png");
		this.largeFlagImages.Images.SetKeyName(153, "flag_norfolk_island.png");
		this.largeFlagImages.Images.SetKeyName(154, "flag_north_korea.png");
		this.largeFlagImages.Images.SetKeyName(155, "flag_northern_mariana_islands.png");
		this.largeFlagImages.Images.SetKeyName(156, "flag_norway.png");
		this.largeFlagImages.Images.SetKeyName(157, "flag_oman.png");
		this.largeFlagImages.Images.SetKeyName(158, "flag_pakistan.png");
		this.largeFlagImages.Images.SetKeyName(159, "flag_palau.png");
		this.largeFlagImages.Images.SetKeyName(160, "flag_panama.png");
		this.largeFlagImages.Images.SetKeyName(161, "flag_papua_new_guinea.png");
		this.largeFlagImages.Images.SetKeyName(162, "flag_paraquay.png");
		this.largeFlagImages.Images.SetKeyName(163, "flag_peru.png");
		this.largeFlagImages.Images.SetKeyName(164, "flag_philippines.png");
		this.largeFlagImages.Images.SetKeyName(165, "flag_pitcairn_islands.png");
		this.largeFlagImages.Images.SetKeyName(166, "flag_poland.png");
		this.largeFlagImages.Images.SetKeyName(167, "flag_portugal.png");
		this.largeFlagImages.Images.SetKeyName(168, "flag_puerto_rico.png");
		this.largeFlagImages.Images.SetKeyName(169, "flag_qatar.png");
		this.largeFlagImages.Images.SetKeyName(170, "flag_romania.png");
		this.largeFlagImages.Images.SetKeyName(171, "flag_russia.png");
		this.largeFlagImages.Images.SetKeyName(172, "flag_rwanda.png");
		this.largeFlagImages.Images.SetKeyName(173, "flag_saint_helena.png");
		this.largeFlagImages.Images.SetKeyName(174, "flag_saint_kitts_and_nevis.png");
		this.largeFlagImages.Images.SetKeyName(175, "flag_saint_lucia.png");
		this.largeFlagImages.Images.SetKeyName(176, "flag_saint_pierre_and_miquelon.png");
		this.largeFlagImages.Images.SetKeyName(177, "flag_saint_vincent_and_the_grenadines.png");
		this.largeFlagImages.Images.SetKeyName(178, "flag_samoa.png");
		this.largeFlagImages.Images.SetKeyName(179, "flag_san_marino.png");
		this.largeFlagImages.Images.SetKeyName(180, "flag_sao_tome_and_principe.png");
		this.largeFlagImages.Images.SetKeyName(181, "flag_saudi_arabia.png");
		this.largeFlagImages.Images.SetKeyName(182, "flag_scotland.png");
		this.largeFlagImages.Images.SetKeyName(183, "flag_senegal.png");
		this.largeFlagImages.Images.SetKeyName(184, "flag_serbia_montenegro.png");
		this.largeFlagImages.Images.SetKeyName(185, "flag_seychelles.png");
		this.largeFlagImages.Images.SetKeyName(186, "flag_sierra_leone.png");
		this.largeFlagImages.Images.SetKeyName(187, "flag_singapore.png");
		this.largeFlagImages.Images.SetKeyName(188, "flag_slovakia.png");
		this.largeFlagImages.Images.SetKeyName(189, "flag_slovenia.png");
		this.largeFlagImages.Images.SetKeyName(190, "flag_solomon_islands.png");
		this.largeFlagImages.Images.SetKeyName(191, "flag_somalia.png");
		this.largeFlagImages.Images.SetKeyName(192, "flag_south_africa.png");
		this.largeFlagImages.Images.SetKeyName(193, "flag_south_georgia.png");
		this.largeFlagImages.Images.SetKeyName(194, "flag_south_korea.png");
		this.largeFlagImages.Images.SetKeyName(195, "flag_spain.png");
		this.largeFlagImages.Images.SetKeyName(196, "flag_sri_lanka.png");
		this.largeFlagImages.Images.SetKeyName(197, "flag_sudan.png");
		this.largeFlagImages.Images.SetKeyName(198, "flag_suriname.png");
		this.largeFlagImages.Images.SetKeyName(199, "flag_swaziland.png");
		this.largeFlagImages.Images.SetKeyName(200, "flag_sweden.png");
		this.largeFlagImages.Images.SetKeyName(201, "flag_switzerland.png");
		this.largeFlagImages.Images.SetKeyName(202, "flag_syria.png");
		this.largeFlagImages.Images.SetKeyName(203, "flag_taiwan.png");
		this.largeFlagImages.Images.SetKeyName(204, "flag_tajikistan.png");
		this.largeFlagImages.Images.SetKeyName(205, "flag_tanzania.png");
		this.largeFlagImages.Images.SetKeyName(206, "flag_thailand.png");
		this.largeFlagImages.Images.SetKeyName(207, "flag_tibet.png");
		this.largeFlagImages.Images.SetKeyName(208, "flag_togo.png");
		this.largeFlagImages.Images.SetKeyName(209, "flag_tonga.png");
		this.largeFlagImages.Images.SetKeyName(210, "flag_trinidad_and_tobago.png");
		this.largeFlagImages.Images.SetKeyName(211, "flag_tunisia.png");
		this.largeFlagImages.Images.SetKeyName(212, "flag_turkey.png");
		this.largeFlagImages.Images.SetKeyName(213, "flag_turkmenistan.png");
		this.largeFlagImages.Images.SetKeyName(214, "flag_turks_and_caicos_islands.png");
		this.largeFlagImages.Images.SetKeyName(215, "flag_tuvalu.png");
		this.largeFlagImages.Images.SetKeyName(216, "flag_uganda.png");
		this.largeFlagImages.Images.SetKeyName(217, "flag_ukraine.png");
		this.largeFlagImages.Images.SetKeyName(218, "flag_united_arab_emirates.png");
		this.largeFlagImages.Images.SetKeyName(219, "flag_uruquay.png");
		this.largeFlagImages.Images.SetKeyName(220, "flag_united_states.png");
		this.largeFlagImages.Images.SetKeyName(221, "flag_uzbekistan.png");
		this.largeFlagImages.Images.SetKeyName(222, "flag_vanuatu.png");
		this.largeFlagImages.Images.SetKeyName(223, "flag_vatican_city.png");
		this.largeFlagImages.Images.SetKeyName(224, "flag_venezuela.png");
		this.largeFlagImages.Images.SetKeyName(225, "flag_vietnam.png");
		this.largeFlagImages.Images.SetKeyName(226, "flag_virgin_islands.png");
		this.largeFlagImages.Images.SetKeyName(227, "flag_wales.png");
		this.largeFlagImages.Images.SetKeyName(228, "flag_wallis_and_futuna.png");
		this.largeFlagImages.Images.SetKeyName(229, "flag_yemen.png");
		this.largeFlagImages.Images.SetKeyName(230, "flag_zambia.png");
		this.largeFlagImages.Images.SetKeyName(231, "flag_zimbabwe.png");
		((System.ComponentModel.ISupportInitialize)this.repositoryItem).EndInit();
		((System.ComponentModel.ISupportInitialize)this.smallFlagImages).EndInit();
		((System.ComponentModel.ISupportInitialize)this.largeFlagImages).EndInit();
		base.ResumeLayout(false);
	}

	/// <summary>
	/// Holds the symbol, English currency name and candidate flag file name for one currency. The
	/// ISO code is not stored here, because it is the dictionary key.
	/// </summary>
	private sealed class CurrencyEntry
	{
		private string flagFile;

		private string symbol;

		private string currencyName;

		public string GetFlagFile()
		{
			return this.flagFile;
		}

		public void SetFlagFile(string value)
		{
			this.flagFile = value;
		}

		public string GetSymbol()
		{
			return this.symbol;
		}

		public void SetSymbol(string value)
		{
			this.symbol = value;
		}

		public string GetCurrencyName()
		{
			return this.currencyName;
		}

		public void SetCurrencyName(string value)
		{
			this.currencyName = value;
		}
	}
}
