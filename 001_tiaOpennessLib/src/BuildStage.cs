/*
 * An immutable build step: its lookup name, the progress percentage reported when it is reached,
 * and an optional log message that defaults to empty.
 */
namespace tiaOpennessLib
{
    public class BuildStage
    {
        public BuildStage(string Name, int Progress, string SuccessMessage = "")
        {
            name = Name;
            progress = Progress;
            successMessage = SuccessMessage;
        }

        public string name { get; }

        public int progress { get; }

        public string successMessage { get; }
    }
}
