/*
 * Lets administrators list, create, rename and delete roles and add or remove user names in a
 * role, all through the role repository. Each change loads the role by id, changes it and saves
 * the whole role back.
 */
#region

using System;
using System.Linq;
using System.Web.Mvc;
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Security;

#endregion

namespace PSAdmin.Web.Controllers
{
    [Authorize(Roles = "Administrators")]
    public class SecurityController : Controller
    {
        #region Private Instance Fields
        private IUserRoleRepository _repository;
        #endregion

        public SecurityController(IUserRoleRepository repository)
        {
            _repository = repository;
        }

        public ActionResult Index()
        {
            var roles = _repository.GetAll();
            return View(roles);
        }

        [HttpGet]
        public ActionResult EditRole(Guid id)
        {
            var role = _repository.GetById(id);
            if (role == null)
            {
                return RedirectToAction("Index");
            }

            return View(role);
        }

        [HttpPost]
        public ActionResult EditRole(Guid id, [Bind(Include="Name")] UserRole role)
        {
            if (ModelState.IsValid)
            {
                // Rename the stored role, so its id and its users stay
                var name = role.Name;
                // The bound object is swapped for the stored role, so the save keeps that role's
                // id and user mappings.
                role = _repository.GetById(id);
                role.Name = name;
                _repository.Save(role);
            }

            // The same view is returned in both cases: after a save it shows the stored role with
            // its new name, and on invalid input it shows the bound role.
            return View(role);
        }

        [HttpPost]
        public ActionResult DeleteRole(Guid id)
        {
            var role = _repository.GetById(id);
            if (role != null)
            {
                _repository.Delete(role);    
            }
            
            return RedirectToAction("Index");
        }

        [HttpPost]
        public ActionResult AddUserToRole(Guid id, string username)
        {
            if (!string.IsNullOrEmpty(username))
            {
                var role = _repository.GetById(id);
                if (role != null)
                {
                    // User names are stored in lower case, so the same name typed with different
                    // casing gives the same string.
                    role.Users.Add(new UserRoleMapping(username.ToLower()));
                    _repository.Save(role);
                }
            }

            // An empty name or an unknown role adds nothing, but the user still returns to the
            // role editor.
            return RedirectToAction("EditRole", new { id = id });
        }

        [HttpPost]
        public JsonResult RemoveUserFromRole(Guid id, Guid userId)
        {
            bool deleted = false;
            var role = _repository.GetById(id);
            if (role != null)
            {
                var userMapping = role.Users.FirstOrDefault(x => x.Id == userId);
                if (userMapping != null)
                {
                    role.Users.Remove(userMapping);
                    _repository.Save(role);
                    deleted = true;
                }
            }

            // The JSON result is true only when the mapping was found by its id, removed and
            // saved.
            return Json(deleted);
        }

        [HttpGet]
        public ActionResult CreateRole()
        {
            return View();
        }

        [HttpPost]
        public ActionResult CreateRole([Bind(Exclude = "Id")] UserRole role)
        {
            if (ModelState.IsValid)
            {
                _repository.Save(role);
                // The id used for the redirect is the one the role has after Save, since the form
                // could not bind it.
                return RedirectToAction("EditRole", new { id = role.Id });
            }

            return View(role);
        }
    }
}
