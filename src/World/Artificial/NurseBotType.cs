/*
 * Three nurse bot kinds; KillBot is the default zero value.
 */
namespace SpeciesALRE.World.Artificial
{
    public enum NurseBotType { KillBot, HelpBot, RadBot }
}
