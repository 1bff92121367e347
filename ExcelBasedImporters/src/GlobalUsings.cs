// Names the importers use without a using of their own: the Feedback and Common namespaces of PriraTor, and the SDK's DataRow ExcelReader.
global using Common = PriraTor.Common;
global using Feedback = PriraTor.Common.Feedback;
global using ExcelReader = PriraTor.Plugin.Utils.ExcelReader;
