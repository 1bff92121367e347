// Stand-in for DevExpress (DevExpress.LookAndFeel, .Skins, .UserSkins): skin names are kept as values; no skin is drawn,
// skin colors are the system colors.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	public class UserLookAndFeel : DevExpress.Skins.ISkinProvider
	{
		public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
		string skinName = "DevExpress Style";
		public event EventHandler StyleChanged;
		/// <summary>
		/// Setting Style raises no StyleChanged in this stub, while DevExpress raises that event
		/// when the style changes.
		/// </summary>
		public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
		public string SkinName { get { return skinName; } set { if (skinName == value) return; skinName = value; StyleChanged?.Invoke(this, EventArgs.Empty); } }
		public string ActiveSkinName => SkinName;
		public void SetSkinStyle(string name) { SkinName = name; }
		internal void RaiseChanged() { StyleChanged?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>The application's look and feel: its LookAndFeel is UserLookAndFeel.Default.</summary>
	public class DefaultLookAndFeel : Component
	{
		public DefaultLookAndFeel() { }
		public DefaultLookAndFeel(IContainer container) { container?.Add(this); }
		public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
	}

	public static class LookAndFeelHelper
	{
		public static void ForceDefaultLookAndFeelChanged() { UserLookAndFeel.Default.RaiseChanged(); }
	}
}

namespace DevExpress.Skins
{
	public interface ISkinProvider { string SkinName { get; } }

	public static class CommonColors
	{
		public const string Window = "Window", WindowText = "WindowText", Control = "Control", ControlText = "ControlText",
			Highlight = "Highlight", HighlightText = "HighlightText", Info = "Info", InfoText = "InfoText", DisabledText = "DisabledText";
	}

	/// <summary>The colors of a skin, by name: the system color of that name.</summary>
	public class SkinColors
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color this[object name]
		{
			get
			{
				string n = Convert.ToString(name);
				Color c;
				if (colors.TryGetValue(n, out c)) return c;
				var p = typeof(SystemColors).GetProperty(n, BindingFlags.Public | BindingFlags.Static);
				return p != null ? (Color)p.GetValue(null, null) : Color.Empty;
			}
			set { colors[Convert.ToString(name)] = value; }
		}
	}

	public class Skin
	{
		public string Name { get; set; }
		public SkinColors Colors { get; } = new SkinColors();
	}

	public static class CommonSkins
	{
		static readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();
		public static Skin GetSkin(ISkinProvider provider)
		{
			string n = provider?.SkinName ?? "";
			Skin s;
			if (!skins.TryGetValue(n, out s)) skins[n] = s = new Skin { Name = n };
			return s;
		}
	}

	public class SkinContainer
	{
		public string SkinName { get; set; }
	}

	public class SkinManager
	{
		public static SkinManager Default { get; } = new SkinManager();
		public List<SkinContainer> Skins { get; } = new List<SkinContainer>();
		/// <summary>
		/// Form skins stay off in this stub because the call does nothing, while in DevExpress it
		/// lets forms draw skinned title bars and borders.
		/// </summary>
		public static void EnableFormSkins() { }
		public static void EnableMdiFormSkins() { }
		public void RegisterAssembly(Assembly assembly) { }
	}
}

namespace DevExpress.UserSkins
{
	public static class BonusSkins
	{
		/// <summary>
		/// Registers no skins in this stub, while in DevExpress the bonus skins then become
		/// available by name.
		/// </summary>
		public static void Register() { }
	}

	public static class OfficeSkins
	{
		public static void Register() { }
	}
}
