/*
 * Kinds of XML-RPC values; tInvalid comes first, so it is the enum's default zero value.
 */
namespace CookComputing.XmlRpc
{
    public enum XmlRpcType
    {
        tInvalid,
        tInt32,
        tBoolean,
        tString,
        tDouble,
        tDateTime,
        tBase64,
        tStruct,
        tHashtable,
        tArray,
        tMultiDimArray,
        tVoid
    }
}
