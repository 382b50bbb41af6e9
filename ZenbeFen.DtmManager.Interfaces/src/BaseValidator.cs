/*
 * Validators check the item given at construction and gather their findings in Result.
 */
namespace ZenbeFen.DtmManager.Interfaces
{
	public abstract class BaseValidator<T>
	{
		protected BaseValidator(T item)
		{
			Item = item;
		}

		public Conflicts Result { get; set; } = new Conflicts();

		public abstract void Validate();

		protected T Item { get; }
	}
}
