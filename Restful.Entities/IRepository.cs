/*
 * Joins a unit of work, then queries or adds entities.
 */
using System.Linq;

namespace Restful.Entities
{
	public interface IRepository<T>
	{
		void EnrolInUnitOfWork(IUnitOfWork unitOfWork);

		IQueryable<T> FindAll(params string[] includePaths);

		void Add(T entity);
	}
}
