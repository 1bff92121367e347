/*
 * Validates an XML file against a schema read from a stream and returns the worst outcome seen.
 * Validation events go to OnValidation, which ranks Error above Warning; any exception sets Failed
 * and shows its text.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

public sealed partial class XmlValidator
{
    #region Variables

    // Result of XML validation.
    private XmlValidationResult xmlReaderResult = XmlValidationResult.Ok;

    #endregion

    #region Public methods

    public XmlValidationResult Load(string xmlPath, Stream xmlSchemaStream)
    {
        // Reset so an earlier call's result does not carry over.
        xmlReaderResult = XmlValidationResult.Ok;
        try
        {
            var settings = new XmlReaderSettings();
            settings.CloseInput = true;
            settings.IgnoreComments = true;
            var schemaReader = XmlReader.Create(xmlSchemaStream);
            settings.Schemas.Add(null, schemaReader);
            settings.ValidationType = ValidationType.Schema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settings.ValidationEventHandler += new ValidationEventHandler(OnValidation);
            using (var reader = XmlReader.Create(xmlPath, settings))
            {
                // Reading to the end drives validation; problems reach OnValidation rather than
                // being thrown.
                while (reader.Read())
                    ;
            }
        }
        catch (Exception exc)
        {
            xmlReaderResult = XmlValidationResult.Failed;
            UiFeedbackHost.ShowMessage(exc.ToString());
        }
        return xmlReaderResult;
    }

    #endregion

    #region Private methods - events

    // Pokud je chybné nastavení v souboru XML.
    void OnValidation(object sender, ValidationEventArgs e)
    {
        // Error sticks: a warning then an error gives Error, and an error then a warning still
        // gives Error.
        if (e.Severity == XmlSeverityType.Error)
        {
            xmlReaderResult = XmlValidationResult.Error;
            return;
        }
        else if (e.Severity == XmlSeverityType.Warning && 
            xmlReaderResult != XmlValidationResult.Error)
            xmlReaderResult = XmlValidationResult.Warning;
    }

    #endregion
}
