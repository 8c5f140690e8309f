/*
 * Lets users list, inspect and run stored PowerShell scripts, and lets administrators create and
 * edit scripts, their variables and the roles allowed to run them. Script output and ad hoc
 * command output are appended to a console string kept in the session through the CurrentConsole
 * property of the base class, which Index shows and Download returns as a text file. Running a
 * script first checks the user's roles and validates each posted variable value. It then turns the
 * values into quoted PowerShell expressions, fills them into a copy of the script text through the
 * template service, executes that copy and records an audit event. SaveScript encrypts a non-empty
 * password before the repository stores a script.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using PSAdmin.Core;
using PSAdmin.Core.Domain;
using PSAdmin.Core.Interfaces;
using PSAdmin.Core.Utils;
using PSAdmin.Web.Infrastructure;
using PSAdmin.Web.Models;

#endregion

namespace PSAdmin.Web.Controllers
{
    public class ScriptController : SiteController
    {
        #region Private Instance
        private IPSScriptRepository _scriptRepository;
        private IUserRoleRepository _roleRepository;
        private IUserEventRepository _eventRepository;
        private IScriptService _scriptService;
        private ITemplateService _templateService;
        /// <summary>
        /// Number of scripts on each page of List.
        /// </summary>
        private int _pageSize = 6;
        #endregion

        #region Constructor

        public ScriptController(
            IScriptService scriptService, 
            ITemplateService templateService,
            IPSScriptRepository scriptRepository,
            IUserRoleRepository roleRepository,
            IUserEventRepository eventRepository,
            ISessionStore sessionStore
            ) : base(sessionStore)
        {
            _scriptService = scriptService;
            _templateService = templateService;
            _scriptRepository = scriptRepository;
            _roleRepository = roleRepository;
            _eventRepository = eventRepository;
        }

        #endregion

        #region Controller Actions

        [HttpGet]
        public ActionResult Index()
        {
            ViewData["console"] = this.CurrentConsole;
            return View();
        }

        [HttpGet]
        public ActionResult List(int? page)
        {
            int pageNumber = page ?? 1;
            PagedList<PSScript> scripts;
            
            // Admin requests page through every script; any other user gets the scripts the
            // repository returns for the current user name.
            if (this.IsAdminRequest()) 
            {
                scripts = _scriptRepository.GetPaged(pageNumber, _pageSize);
            }
            else
            {
                scripts = _scriptRepository.GetScriptsForUser(User.Identity.Name, pageNumber, _pageSize);
            }

            return View(scripts);
        }
        
        [HttpGet]
        public ActionResult Details(int? id)
        {
            // A missing id and an unknown id both send the user back to the list rather than show
            // an error.
            if (id == null)
            {
                return RedirectToAction("List");
            }

            var script = _scriptRepository.GetById(id.Value);
            if (script == null)
            {
                return RedirectToAction("List");
            }

            // The user's roles are loaded by name and passed with the script to CanExecuteScript;
            // a false result leads to the Unauthorized action below.
            if (!this.CanExecuteScript(script, _roleRepository.GetUserRoles(User.Identity.Name)))
            {
                return RedirectToAction("Unauthorized");
            }

            return View(script);   
        }

        /// <summary>
        /// The posted dictionary maps variable ids to the text entered for each variable.
        /// </summary>
        [HttpPost]
        public ActionResult Details(int id, IDictionary<int, string> variables)
        {
            var script = _scriptRepository.GetById(id);
            if (script == null)
            {
                return RedirectToAction("List");
            }

            // The permission check is repeated on post so that posting the form directly cannot
            // skip it.
            if (!this.CanExecuteScript(script, _roleRepository.GetUserRoles(User.Identity.Name)))
            {
                return RedirectToAction("Unauthorized");
            }

            // Keys are variable tokens; values are the PowerShell expressions the template service
            // puts in their place.
            var scriptVariables = new Dictionary<string, object>();
            // A script without variables, or a post without any values, runs its text with an
            // empty dictionary.
            if (script.HasVariables && variables != null)
            {
                foreach (var keypair in variables)
                {
                    // An id that does not belong to this script aborts the request with an
                    // exception rather than a model error.
                    var scriptVariable = script.Variables.FirstOrDefault(x => x.Id == keypair.Key);
                    if (scriptVariable == null)
                    {
                        throw new InvalidOperationException("Script variable does not exist.");
                    }
                    
                    var value = keypair.Value;
                    // Empty values only add model errors here, so every missing value is reported
                    // together before the view is returned.
                    if (string.IsNullOrEmpty(value))
                    {
                        ModelState.AddModelError("", string.Format("A value has not been entered for variable {0}", scriptVariable.Name));
                    }
                }
                if (!ModelState.IsValid)
                {
                    return View(script);
                }

                // This second pass walks the script's own variables, so variables the post left
                // out are skipped and get no replacement.
                foreach (var scriptVariable in script.Variables)
                {
                    if (variables.ContainsKey(scriptVariable.Id))
                    {
                        // Each character the pattern matches, the straight single quote among
                        // them, is doubled inside a single-quoted string: for the value O'Brien
                        // the token becomes $('O''Brien').
                        var value = variables[scriptVariable.Id];
                        // Keeps the entered value on the variable, so the variables passed to
                        // ToAuditString below carry what was entered.
                        scriptVariable.Value = value;
                        // The value goes in as a quoted PowerShell string, so it is data and not code
                        scriptVariables.Add(scriptVariable.Token, "$('" + Regex.Replace(value, "['\u2018\u2019\u201A\u201B]", "$0$0") + "')");
                    }
                }
            }

            // Parse the script text with the values into a copy, so the stored script keeps its tokens
            var processedScript = new PSScript { Name = script.Name, Impersonate = script.Impersonate, Username = script.Username, Password = script.Password, Domain = script.Domain };
            // Only the copy's CommandText holds the substituted text; Name and the impersonation
            // fields come from the stored script, so the run uses the same account settings.
            processedScript.CommandText = _templateService.ProcessTemplate(script.CommandText, scriptVariables);

            // Execute the script and send the result to the console / session
            string result = _scriptService.ExecuteScript(processedScript);
            // Output is appended, so the console keeps the session's history until Execute clears
            // it.
            CurrentConsole += result;

            // The audit event records the script id, the run action, the script name and the
            // variables with the values set above.
            var userAudit = this.CreateEvent(script.Id, UserBehaviour.RunScript, script.Name, script.Variables.ToAuditString(), string.Empty);
            _eventRepository.Save(userAudit);

            // Redirecting to Index after the post shows the updated console.
            return RedirectToAction("Index");
        }

        [Authorize(Roles="Administrators")]
        [HttpGet]
        public ActionResult Create()
        {
            return View();
        }

        [Authorize(Roles = "Administrators")]
        [HttpPost]
        public ActionResult Create([Bind(Exclude = "Id")] PSScript script)
        {
            if (ModelState.IsValid)
            {
                var scriptId = SaveScript(script);
                return RedirectToAction("Edit", new { id = scriptId });
            }

            // The view gets no model here; posted values and errors come back only through
            // ModelState.
            return View();
        }

        [Authorize(Roles = "Administrators")]
        [HttpGet]
        public ActionResult Edit(int? id)
        {
            if (id == null)
            {
                return RedirectToAction("List");
            }

            var script = _scriptRepository.GetById(id.Value);
            if (script == null)
            {
                return RedirectToAction("List");
            }

            var roles = _roleRepository.GetAll();
            
            // The view model pairs the script with every role from the repository.
            var viewModel = new PSScriptEditViewModel(script, roles);
            return View(viewModel);
        }

        [Authorize(Roles = "Administrators")]
        [HttpPost]
        public ActionResult Edit([Bind(Exclude = "Roles, Variables")] PSScript script, Guid[] scriptRoles)
        {
            if (ModelState.IsValid)
            {
                // A null array skips this block; a non-null array replaces the whole role list
                // with the roles for the posted ids.
                if (scriptRoles != null)
                {
                    script.Roles.Clear();

                    foreach (var roleId in scriptRoles)
                    {
                        var role = _roleRepository.GetById(roleId);
                        script.Roles.Add(role);
                    }
                }
                
                SaveScript(script);                
            }
            // Valid and invalid posts both redirect to the editor for the same id.
            return RedirectToAction("Edit", new { id = script.Id });
        }

        [Authorize(Roles = "Administrators")]
        [HttpPost]
        public ActionResult Delete(int id)
        {
            var script = _scriptRepository.GetById(id);
            // An unknown id deletes nothing, and the user still lands on the list.
            if (script != null)
            {
                _scriptRepository.Delete(script);
            }

            return RedirectToAction("List");
        }
        
        [HttpPost]
        [Authorize(Roles = "Administrators")]
        public ActionResult GetVariable(int id, int scriptId)
        {
            var script = _scriptRepository.GetById(scriptId);
            // An id not found among the script's variables gives the partial view a null model.
            var variable = script.Variables.FirstOrDefault(x => x.Id == id);

            return PartialView("VariableDetails", variable);
        }

        [Authorize(Roles = "Administrators")]
        [HttpPost]
        public ActionResult SaveVariable(PSScriptVariable variable)
        {
            // The posted variable supplies only Name, Description and Token; they are copied onto
            // the variable loaded through its script, and the whole script is then saved.
            var script = _scriptRepository.GetById(variable.Script.Id);
            var existingVariable = script.Variables.FirstOrDefault(x => x.Id == variable.Id);

            existingVariable.Name = variable.Name;
            existingVariable.Description = variable.Description;
            existingVariable.Token = variable.Token;
            
            _scriptRepository.Save(script);
            return RedirectToAction("Edit", new { id = variable.Script.Id });
        }

        [HttpPost]
        [Authorize(Roles = "Administrators")]
        public ActionResult CreateVariable(int scriptId, FormCollection values)
        {
            var script = _scriptRepository.GetById(scriptId);
            // Field values are read by name from the posted form.
            var variable = new PSScriptVariable
            {
                Name = values.Get("NewVariableName"),
                Description = values.Get("NewVariableDescription"),
                Token = values.Get("NewVariableToken")
            };

            // The variable is added through the script and stored by saving the script.
            script.AddScriptVariable(variable);
            _scriptRepository.Save(script);
            return RedirectToAction("Edit", new { id = script.Id });
        }

        [HttpPost]
        [Authorize(Roles = "Administrators")]
        public JsonResult DeleteVariable(int id, int scriptId)
        {
            // Returns true only when both the script and the variable were found and the variable
            // was removed and saved.
            bool deleted = false;
            var script = _scriptRepository.GetById(scriptId);
            if (script != null)
            {
                var variable = script.Variables.FirstOrDefault(x => x.Id == id);
                if (variable != null)
                {
                    script.Variables.Remove(variable);
                    _scriptRepository.Save(script);
                    deleted = true;    
                }
            }
            return Json(deleted);
        }

        [HttpPost]
        [Authorize(Roles = "Administrators")]
        public ActionResult Execute(string submitButton, string command)
        {
            // Clear empties the console; Execute with a non-empty command runs it as an unsaved
            // script named Ad hoc script and appends its output.
            if (submitButton == "Clear")
            {
                CurrentConsole = string.Empty;
            }

            if (submitButton == "Execute" && !string.IsNullOrEmpty(command))
            {
                var script = new PSScript
                                 {
                                     Name = "Ad hoc script",
                                     CommandText = command
                                 };
                this.CurrentConsole += _scriptService.ExecuteScript(script);
            }
            
            // Ajax callers get the whole console text back as plain text; a normal form post is
            // redirected to Index.
            return (Request.IsAjaxRequest()) ? Content(CurrentConsole, "text/plain") : RedirectToAction("Index");
        }

        [HttpGet]
        public ActionResult Download()
        {
            // An empty console has nothing to download, so the user goes back to Index.
            if (!string.IsNullOrEmpty(CurrentConsole))
            {
                // The console text is sent as UTF-8 bytes in a download named PSAdminSession.txt.
                var byteArray = Encoding.UTF8.GetBytes(CurrentConsole);
                return File(byteArray, "text/plain", "PSAdminSession.txt");
            }

            return RedirectToAction("Index");
        }

        [HttpGet]
        public ActionResult Unauthorized()
        {
            return View();
        }
        #endregion

        #region Non Public Methods

        /// <summary>
        /// Encrypts a non-empty Password before saving and returns the id from the repository; a
        /// null or empty Password is saved unchanged.
        /// </summary>
        [NonAction]
        private int SaveScript(PSScript script)
        {
            if (!string.IsNullOrEmpty(script.Password))
            {
                script.Password = EncryptionHelper.Encrypt(script.Password);
            }
            return _scriptRepository.Save(script);
        }
        #endregion
    }
}
