/*
 * Reads a section's grade details from the local realm and groups them by termId, so gradesDetail
 * holds one inner list per term for the page to bind to.
 */
using DALSALIA.Models;
using System.Collections.Generic;
using System.Linq;

namespace DALSALIA.ViewModels
{

    public class GradesDetailViewModel : BaseViewModel
    {
        public List<List<CourseGradeDetailModel>> gradesDetail { get; set; }
        public GradesDetailViewModel(string sectionCode)
        {
            List<List<CourseGradeDetailModel>> LoadedgradesDetail =
                (from u in realm.GetGradeDetails(sectionCode)
                 group u by u.termId into grp
                 select grp.ToList()).ToList();
            this.gradesDetail = LoadedgradesDetail;
        }
    }
}
