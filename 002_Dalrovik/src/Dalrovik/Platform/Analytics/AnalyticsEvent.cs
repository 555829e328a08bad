using Dalrovik.Platform.Core;

namespace Dalrovik.Platform.Analytics
{
    /// <summary>
    /// A named event with its parameters.
    /// </summary>
    public class AnalyticsEvent : ParameterSet
    {
        public AnalyticsEvent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
