/*
 * Popup that splits the given string on '%' and fills the requisites, electives and remarks labels
 * from the parts; Handle_Close takes it off the Rg popup stack.
 */
using System;
using System.Linq;
using DALSALIA.Utils;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace DALSALIA.Views.PreAdvised
{
    /// <summary>
    /// Shows a pre-advised course's infos, given as "requisite%elective%remarks".
    /// </summary>
    public partial class CourseInfo : PopupPage
    {
        public CourseInfo(string infos)
        {
            InitializeComponent();
            var parts = (infos ?? "").Split('%');
            // A part that is missing or only whitespace reads as "None": for "MATH1%%" Part(1) and
            // Part(2) are blank, and a lone "ABC" has no index 2, which would otherwise throw.
            string Part(int i) => i < parts.Length && !string.IsNullOrWhiteSpace(parts[i]) ? parts[i] : "None";
            var requisites = TextUtils.GetRequisites(Part(0), Part(2));
            Requisites.Text = requisites.Any() ? string.Join("\n", requisites.Select(r => r.Key + ": " + r.Value)) : "None";
            Electives.Text = Part(1);
            Remarks.Text = Part(2);
        }

        async void Handle_Close(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}
