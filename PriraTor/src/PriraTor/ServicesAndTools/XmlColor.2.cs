/*
 * Wraps a System.Drawing.Color so that XML serialization writes it as attributes: an HTML color
 * string, plus an alpha byte only when the color is translucent. Implicit conversions in both
 * directions let it stand in for a Color.
 */
using System;
using System.Drawing.Design;
using System.Xml.Serialization;
using DC = System.Drawing.Color;
using XC = PriraTor.ServicesAndTools.XmlColor;
using System.Windows.Forms;
using System.Drawing;

namespace PriraTor.ServicesAndTools
{
	[Serializable]
  [CLSCompliant(false)]
  public class XmlColor
  {
    private DC _Color = DC.Black;

    public XmlColor(DC c)
    {
      this._Color = c;
    }

    public XmlColor()
    {
    }

    public DC ToColor()
    {
      return this._Color;
    }

    public void FromColor(DC c)
    {
      this._Color = c;
    }

    public static implicit operator DC(XC x)
    {
      return x.ToColor();
    }

    public static implicit operator XC(DC c)
    {
      return new XC(c);
    }

    [XmlAttribute]
    public string Web
    {
      get
      {
        return ColorTranslator.ToHtml(this._Color);
      }
      set
      {
        try
        {
          // When the current alpha is below 255, it is kept and applied to the parsed color. For
          // example, alpha 128 and "#FF0000" give ARGB(128, 255, 0, 0).
          if (this.Alpha == 255)
          {
						this._Color = ColorTranslator.FromHtml(value);
          }
          else
          {
            this._Color = DC.FromArgb(this.Alpha, ColorTranslator.FromHtml(value));
          }
        }
        catch (Exception)
        {
          // Any parse failure resets the color to opaque black, so the previous alpha is lost.
          this._Color = DC.Black;
        }
      }
    }

    [XmlAttribute]
    public byte Alpha
    {
      get
      {
        return this._Color.A;
      }
      set
      {
        if (value != this._Color.A)
        {
          // The color is rebuilt only when the alpha actually changes, and its RGB part is kept.
          this._Color = DC.FromArgb(value, this._Color);
        }
      }
    }

    /// <summary>
    /// XmlSerializer calls this method, so the Alpha attribute is written only for translucent
    /// colors.
    /// </summary>
    public bool ShouldSerializeAlpha()
    {
      return (this.Alpha < 255);
    }
  }
}
