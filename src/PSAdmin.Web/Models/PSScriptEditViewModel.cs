/*
 * Holds a script to edit together with the roles shown for it. AvailableRoles pairs each role's
 * name with its Id, the key/value shape the first CheckBoxList overload takes, and SelectedRoles
 * gives the Ids of the script's current roles. Both sequences are built once in the constructor
 * through InitRoles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSAdmin.Core.Domain;
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Security;

namespace PSAdmin.Web.Models
{
    public class PSScriptEditViewModel
    {
        private PSScript _script;
        private ICollection<UserRole> _roles;
        private IEnumerable<Guid> _selectedRoles;
        private IEnumerable<KeyValuePair<string, Guid>> _availableRoles;

        public PSScript Script
        {
            get { return _script; }
            set { _script = value; }
        }

        public IEnumerable<Guid> SelectedRoles
        {
            get { return _selectedRoles; }
        }

        public IEnumerable<KeyValuePair<string, Guid>> AvailableRoles
        {
            get { return _availableRoles; }
        }

        /// <summary>
        /// Starts with a new script and an empty role list, so both role sequences are empty.
        /// </summary>
        public PSScriptEditViewModel()
            :this(new PSScript(), new List<UserRole>())
        {
        }

        public PSScriptEditViewModel(PSScript script, ICollection<UserRole> roles)
        {
            _script = script;
            _roles = roles;
            InitRoles();
        }

        private void InitRoles()
        {
            // Both projections are deferred, so they reflect the contents of these collections
            // whenever they are enumerated.
            _availableRoles = _roles.Select(r => new KeyValuePair<string, Guid>(r.Name, r.Id));

            // Tied to the script given at construction; assigning Script later does not update
            // SelectedRoles.
            _selectedRoles = _script.Roles.Select(r => r.Id);
        }
    }
}
