/*
 * XmlColor wraps a System.Drawing.Color so it can be XML-serialized as two attributes, an HTML
 * colour string and an alpha byte, and it converts implicitly to and from Color.
 */
namespace PriraTor.ServicesAndTools
{
    using System;
    using System.Xml.Serialization;
    using System.Drawing;

    [Serializable]
    [CLSCompliant(false)]
    public class XmlColor
    {

        /// <summary>
        /// The default is opaque black.
        /// </summary>
        private Color _Color = Color.Black;

        public XmlColor() { }
        public XmlColor(Color c) { _Color = c; }

        /// <summary>
        /// Converts an instance of this class to an instance of Color
        /// </summary>
        public Color ToColor() { return _Color; }

        /// <summary>
        /// Converts an instance of Color to an XmlColor
        /// </summary>
        public void FromColor(Color c) { _Color = c; }

        /// <summary>
        /// Static opertor for converting from XmlColor to Color
        /// </summary>
        public static implicit operator Color(XmlColor x) { return x.ToColor(); }

        /// <summary>
        /// Static operator for converting from Color to XmlColor
        /// </summary>
        public static implicit operator XmlColor( Color c ) { return new XmlColor(c); }

        /// <summary>
        /// Access to XmlAttribute, XmlElement is limiting since System.Drawing.Color is a type
        /// </summary>
        [XmlAttribute()]
        public string Web
        {
            // ColorTranslator.ToHtml carries no alpha, which is why Alpha is a separate attribute.
            get { return System.Drawing.ColorTranslator.ToHtml( _Color ); }
            set
            {
                // Any parse failure resets the colour to opaque black and loses an alpha value set
                // earlier.
                try
                {
                    // The current alpha is kept: with Alpha 128 and the value "#FF0000" the result
                    // is ARGB(128, 255, 0, 0). When the colour is opaque, the parsed colour
                    // replaces it as it is.
                    if ( this.Alpha == 255 )
                    {
                        _Color = System.Drawing.ColorTranslator.FromHtml( value );
                    }
                    else
                    {
                        _Color = Color.FromArgb( this.Alpha, System.Drawing.ColorTranslator.FromHtml( value ) );
                    }
                }
                catch ( Exception ) { _Color = Color.Black; }
            }
        }

        [XmlAttribute()]
        public byte Alpha
        {
            get { return this._Color.A; }
            set
            {
                // Only the alpha changes and the RGB of the current colour is kept, so Web and
                // Alpha give the same result whichever is set first.
                if ( value != _Color.A )
                    _Color = Color.FromArgb( (int) value, _Color );
            }
        }

        public bool ShouldSerializeAlpha()
        {
            // Under the XmlSerializer ShouldSerialize convention, Alpha is left out for fully
            // opaque colours.
            return ( this.Alpha < 255 );
        }
    }
}
