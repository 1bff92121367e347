/*
 * Holds one named value for an account in both encrypted and plain form. AccountID has only a
 * getter, so a pair cannot be moved to another account through this interface.
 */
using PriraTor.ObjectModel;
namespace PriraTor.Database.Extensibility.Model
{
    public interface ISecureData : IEntityBase
    {
        /// <summary>
        /// The accountID to which this value pair belongs.
        /// </summary>
        long AccountID { get; }

        /// <summary>
        /// The encrypted value
        /// </summary>
        byte[] Content { get; }
        string EncryptedValue { get; set; }

        /// <summary>
        /// Gets/sets the name part of the key value pair
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets/sets the decrypted value field.
        /// </summary>
        string Value { get;  set; }
    }
}
