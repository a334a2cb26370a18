using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ralmeVio.Data.DataContext;
using ralmeVio.DataCore;

namespace ralmeVio.Administration
{
    public partial class EditListings : AdministrationEditListings
    {
        /// <summary>
        /// Sets a control from the property a lambda names (x => x.Lot.Parking.HasGarage). The lambda is read as
        /// the property path, so a null item or a null step on the way gives an empty value, as with a path.
        /// </summary>
        protected void SetControlValueEnable<TEntity, T>(string controlId, TEntity item, Expression<Func<TEntity, T>> property, bool enabled)
        {
            var names = new List<string>();
            var member = property.Body as MemberExpression;
            while (member != null)
            {
                names.Insert(0, member.Member.Name);
                member = member.Expression as MemberExpression;
            }
            SetControlValueEnable<TEntity, T>(controlId, item, string.Join(".", names.ToArray()), enabled);
        }

        /// <summary>
        /// Removes an entity of the listing (contract, mortgage, participant) with the next SubmitChanges.
        /// </summary>
        private void Remove<TEntity>(TEntity entity) where TEntity : class
        {
            Factory<calviNoDataContext>.Remove(entity);
        }
    }
}
