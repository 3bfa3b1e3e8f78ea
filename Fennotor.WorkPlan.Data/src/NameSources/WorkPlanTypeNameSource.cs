/*
 * Maps a WorkPlanRegType value to a fixed label without any database access. None and any number
 * with no enum member fall to the default label.
 */
namespace Fennotor.WorkPlan.Data.NameSources
{
    public class WorkPlanTypeNameSource : IWorkPlanTypeNameSource
    {
        public string GetName(int key)
        {
            // The cast accepts any int, so a key such as 2 reaches the default branch.
            switch ((WorkPlanRegType)key)
            {
                case WorkPlanRegType.Rule:
                    return "Regel";

                case WorkPlanRegType.Addition:
                    return "Tillegg";

                case WorkPlanRegType.Single:
                    return "Enkeltregistrering";

                case WorkPlanRegType.Absence:
                    return "Fravær";

                default:
                    return "Ukjent";
            }
        }
    }
}
