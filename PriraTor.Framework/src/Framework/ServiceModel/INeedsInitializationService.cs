/*
 * Declares Initialize and a Task that represents the initialization.
 */
namespace PriraTor.Framework.ServiceModel
{

	using System.Threading.Tasks;

	public interface INeedsInitializationService
	{
		void Initialize();

		Task InitializationTask{get;}

	}
}
