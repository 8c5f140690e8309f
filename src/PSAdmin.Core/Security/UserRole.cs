using System;
using System.Collections.Generic;

namespace PSAdmin.Core.Security
{
    /// <summary>
    /// A role and the users in it. Roles are equal when their ids are, so roles loaded in
    /// different sessions compare equal.
    /// </summary>
    public class UserRole
    {
        public UserRole()
        {
            Users = new List<UserRoleMapping>();
        }

        public virtual Guid Id { get; set; }
        public virtual string Name { get; set; }
        public virtual ICollection<UserRoleMapping> Users { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as UserRole;
            if (other == null || Id == Guid.Empty)
            {
                return ReferenceEquals(this, obj);
            }
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            return Id == Guid.Empty ? base.GetHashCode() : Id.GetHashCode();
        }
    }
}
