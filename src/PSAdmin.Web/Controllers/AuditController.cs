/*
 * Shows administrators the recorded user events ten per page, asking the injected event repository
 * for one page at a time.
 */
using System;
using System.Web;
using System.Web.Mvc;
using PSAdmin.Core.Interfaces;

namespace PSAdmin.Web.Controllers
{
    [Authorize(Roles = "Administrators")]
    public class AuditController : Controller
    {
        private IUserEventRepository _eventRepository;

        #region Constructor

        public AuditController(IUserEventRepository eventRepository)
        {
            _eventRepository = eventRepository;
        }
        #endregion

        [HttpGet]
        public ActionResult Index(int? page)
        {
            // A missing page number falls back to the first page.
            int pageNumber = page ?? 1;
            var events = _eventRepository.GetPaged(pageNumber, 10);
            return View(events);
        }
    }
}
