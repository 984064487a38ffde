/*
 * Checks that the entity model of the data context builds for the SQL Server provider and maps
 * each DbSet property to a table that has a key. A nested subclass reaches the protected
 * OnModelCreating hook, registers every DbSet entity type found by reflection, and builds a
 * DbModel without a connection. The test then indexes the store entity sets by table name and
 * checks them against the same reflected list, plus the key generation of three tables.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Reflection;
using BriraDor;
using Xunit;

namespace SelviNix.Tests
{
    public class BriraDorTests
    {
        // Builds the model of SelviNixEntities as EF does on first use, for SQL Server, without a connection.
        private class ModelOfSelviNixEntities : SelviNixEntities
        {
            /// <summary>
            /// A property counts only when its type is a closed DbSet&lt;T&gt;. The test expects
            /// each such property name to equal its table name.
            /// </summary>
            public static readonly List<PropertyInfo> Sets = typeof(SelviNixEntities).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)).ToList();

            public DbModel Build()
            {
                var builder = new DbModelBuilder();
                Sets.ForEach(set => builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]));
                OnModelCreating(builder);
                return builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
            }
        }

        [Fact]
        public void TheModelOfSelviNixEntitiesBuildsForSqlServerWithATableAndAKeyForEachSet()
        {
            var tables = new ModelOfSelviNixEntities().Build().StoreModel.Container.EntitySets.ToDictionary(s => s.Table);

            foreach (var set in ModelOfSelviNixEntities.Sets)
            {
                Assert.True(tables.ContainsKey(set.Name), "no table " + set.Name);
                Assert.NotEmpty(tables[set.Name].ElementType.KeyProperties);
            }
            // ids the back office gives are inserted as they are; local rows get theirs from SQL Server
            Assert.Equal("None", tables["Condiment"].ElementType.KeyProperties.Single().StoreGeneratedPattern.ToString());
            Assert.Equal("CustomObjectShapeId", tables["TempCustomObjectShapes"].ElementType.KeyProperties.Single().Name);
            Assert.Equal("None", tables["TempCustomObjectShapes"].ElementType.KeyProperties.Single().StoreGeneratedPattern.ToString());
            Assert.Equal("Identity", tables["CashSettlement"].ElementType.KeyProperties.Single().StoreGeneratedPattern.ToString());
        }
    }
}
