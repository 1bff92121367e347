/*
 * Defines an importer whose constructor only fills the base class's label, identifier and hidden
 * flag.
 */
namespace ExcelBasedImporters {
    public class TdaInstitutional : ExcelImporterBaseClass {
        public TdaInstitutional() {
            _ShortDescription = "TDA Institutional";
            _FirstButtonText = "TDA Institutional";
            _ID = "TDA_Inst_ID";
            _Hidden = true;
        }
    }
}
