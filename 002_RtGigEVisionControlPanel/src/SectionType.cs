/*
 * Enumerates four section kinds: Header, Feature and Value, plus None.
 */
namespace RtGigEVisionControlPanel
{
    public enum SectionType { Header, Feature, Value, None }
}
