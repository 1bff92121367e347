/*
 * Reads colours from the active DevExpress skin of UserLookAndFeel.Default and applies the control
 * background and text colours to controls and list items. Controls passed to RegisterControl are
 * kept in a list. When OnSkinChanged runs, it clears the brush cache and recolours every control
 * in that list. The static constructor hands that handler to AppState.AddSkinChangedHandler. Brushes are built
 * on first request for each colour key and reused until the next OnSkinChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using PriraTor.ServiceModel;

public static class SkinColorHelper
{
	/// <summary>
	/// Controls recoloured by OnSkinChanged. Each stays here until UnregisterControl is called. A
	/// control registered twice is recoloured twice and needs two removals, because Remove drops
	/// only the first match.
	/// </summary>
	private static readonly List<Control> registeredControls;

	/// <summary>
	/// Brushes keyed by colour name, so repeated paint calls share one brush. OnSkinChanged empties
	/// it, so the next Get...Brush call builds a brush from the current skin.
	/// </summary>
	private static readonly Dictionary<string, SolidBrush> brushCache;

	static SkinColorHelper()
	{
		registeredControls = new List<Control>();
		brushCache = new Dictionary<string, SolidBrush>();
		AppState.AddSkinChangedHandler(new EventHandler<EventArgs>(OnSkinChanged));
	}

	public static void RegisterControl(Control control)
	{
		registeredControls.Add(control);
		// Colours the control at once, so a newly registered control matches the current skin
		// without waiting for OnSkinChanged.
		ApplyColors(control, true);
	}

	public static void UnregisterControl(Control control)
	{
		registeredControls.Remove(control);
	}

	public static void ApplyColors(ListViewItem item)
	{
		item.BackColor = GetControlColor();
		item.ForeColor = GetControlTextColor();
	}

	public static SolidBrush GetControlBrush()
	{
		if (!brushCache.ContainsKey("ControlColor"))
		{
			brushCache["ControlColor"] = new SolidBrush(GetControlColor());
		}

		return brushCache["ControlColor"];
	}

	public static Color GetControlColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		// Each colour getter reads the current skin on every call, so unlike the cached brushes
		// these colours are never stale.
		return skin.Colors[(object)CommonColors.Control];
	}

	public static Color GetHighlightColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.Highlight];
	}

	public static Color GetWindowColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.Window];
	}

	public static Color GetWindowTextColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.WindowText];
	}

	public static Color GetInfoTextColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.InfoText];
	}

	public static Color GetHighlightTextColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.HighlightText];
	}

	public static SolidBrush GetControlTextBrush()
	{
		if (!brushCache.ContainsKey("ControlText"))
		{
			brushCache["ControlText"] = new SolidBrush(GetControlTextColor());
		}

		return brushCache["ControlText"];
	}

	public static Color GetControlTextColor()
	{
		Skin skin = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default);
		return skin.Colors[(object)CommonColors.ControlText];
	}

	public static Color GetSkinColor(string colorName)
	{
		// Looks up any skin colour by its name, for colours that have no dedicated getter.
		SkinColors colors = CommonSkins.GetSkin((ISkinProvider)UserLookAndFeel.Default).Colors;
		return colors[(object)colorName];
	}

	public static void ApplyColors(Control control, bool invalidate)
	{
		control.BackColor = GetControlColor();
		control.ForeColor = GetControlTextColor();
		if (invalidate)
		{
			// Invalidate(true) also repaints child controls, so children drawn by the control pick
			// up the new colours.
			control.Invalidate(true);
		}
	}

	private static void OnSkinChanged(object sender, EventArgs e)
	{
		// Cleared before recolouring, so brushes requested after this point are built from the new
		// skin instead of the old cached ones.
		foreach (SolidBrush brush in brushCache.Values)
		{
			brush.Dispose();
		}
		brushCache.Clear();
		foreach (Control control in registeredControls)
		{
			ApplyColors(control, true);
		}
	}
}
