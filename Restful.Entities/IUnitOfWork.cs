/*
 * A disposable unit of work exposing one Commit operation.
 */
using System;

namespace Restful.Entities
{
	public interface IUnitOfWork : IDisposable
	{
		void Commit();
	}
}
