/*
 * SQLite-backed Entity Framework context that creates its schema when constructed, takes the
 * TESTEntities connection string from app configuration, and commits by saving changes.
 */
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace Restful.Entities
{
	public class TESTEntities : DbContext, IUnitOfWork
	{
		public TESTEntities()
		{
			Database.EnsureCreated();
		}

		public DbSet<Author> Authors { get; set; }

		public DbSet<Book> Books { get; set; }

		protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
		{
			optionsBuilder.UseSqlite(ConfigurationManager.ConnectionStrings["TESTEntities"].ConnectionString);
		}

		public void Commit()
		{
			SaveChanges();
		}
	}
}
