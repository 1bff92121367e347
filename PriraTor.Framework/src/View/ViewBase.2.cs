/*
 * Holds the wrapped entity, shared by subclasses and readable through Entity.
 */
namespace PriraTor.View
{
    public class ViewBase<T>
    {
        protected readonly T _Entity;

        protected ViewBase(T entity)
        {
            _Entity = entity;
        }

        public T Entity => _Entity;
    }
}
