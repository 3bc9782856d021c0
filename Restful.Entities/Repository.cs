/*
 * Runs queries and adds through the DbContext that EnrolInUnitOfWork supplies, so that call must
 * come first; FindAll chains one Include per path.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace Restful.Entities
{
	public class Repository<T> : IRepository<T> where T : class
	{
		private DbContext context;

		public void EnrolInUnitOfWork(IUnitOfWork unitOfWork)
		{
			context = (DbContext)unitOfWork;
		}

		public IQueryable<T> FindAll(params string[] includePaths)
		{
			return includePaths.Aggregate((IQueryable<T>)context.Set<T>(), (query, path) => query.Include(path));
		}

		public void Add(T entity)
		{
			context.Set<T>().Add(entity);
		}
	}
}
