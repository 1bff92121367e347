/*
 * Abstract base that implements ISerializationSurrogate by leaving both serializing and rebuilding
 * objects to derived classes.
 */
namespace PriraTor.Framework.Utils
{
	using System.Runtime.Serialization;

	public abstract class SerializationSurrogate : ISerializationSurrogate
	{
		public abstract void GetObjectData(object obj, SerializationInfo info, StreamingContext context);

		public abstract object SetObjectData(object obj, SerializationInfo info, StreamingContext context,
			ISurrogateSelector selector);
	}
}
