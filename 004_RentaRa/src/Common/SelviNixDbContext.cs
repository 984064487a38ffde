/*
 * Before each save, moves every DateTime value on non-deleted tracked entities into the
 * SqlDateTime range, then lets the base context save.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Data.Entity.Infrastructure;
using System.Data.SqlTypes;
using BriraDor;

namespace RentaRa.Common
{
    public class SelviNixDbContext : SelviNixEntities
    {
        public override int SaveChanges()
        {
            // Runs first so the clamped values are the ones written.
            UpdateDates();
            return base.SaveChanges();
        }

        private void UpdateDates()
        {
            foreach (var item in ChangeTracker.Entries().Where(e => e.State != EntityState.Deleted))
            {
                DbPropertyValues values = item.CurrentValues;
                foreach (string propertyName in values.PropertyNames)
                {
                    object value = values[propertyName];
                    // A non-null nullable DateTime boxes as DateTime and is clamped too; null is
                    // skipped.
                    if (value is DateTime)
                    {
                        DateTime date = (DateTime)value;
                        // For example, an unset default(DateTime) lies below the SqlDateTime
                        // minimum and is raised to it.
                        if (date < SqlDateTime.MinValue.Value)
                            values[propertyName] = SqlDateTime.MinValue.Value;
                        else if (date > SqlDateTime.MaxValue.Value)
                            values[propertyName] = SqlDateTime.MaxValue.Value;
                    }
                }
            }
        }
    }
}
