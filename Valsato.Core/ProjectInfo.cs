/*
 * Carries two settable project strings; nothing checks them or keeps them in step.
 */
namespace Valsato.Core
{
    public class ProjectInfo
    {
        public string ProjectName { get; set; }
        public string DisplayName { get; set; }
    }
}
