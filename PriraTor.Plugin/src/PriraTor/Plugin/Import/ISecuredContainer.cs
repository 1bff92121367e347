/*
 * Declares keyed storage with string, bool and decimal accessors; each setter pairs with a getter
 * on the same key.
 */
using System;

namespace PriraTor.Plugin.Import
{
    public interface ISecuredContainer
    {
        void AddData(String key, String data);

        String GetData(String key);

        bool GetBool(String key);

        void SetBool(String key, bool data);

        decimal GetDecimal(String key);

        void SetDecimal(String key, decimal data);
    }
}
