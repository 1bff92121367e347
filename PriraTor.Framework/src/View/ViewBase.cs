/*
 * Base for views that wrap one entity, fixed at construction and readable by subclasses and
 * callers.
 */
namespace PriraTor.View
{
	public class ViewBase<T>
	{
		protected readonly T					_Entity;
		protected ViewBase( T entity )
		{
			_Entity					=	entity;
		}

		public T									Entity				=>	_Entity;
	}
}
