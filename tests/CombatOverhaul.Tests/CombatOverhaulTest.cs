/// <summary>The plugin loaded with its default settings.</summary>
public abstract class CombatOverhaulTest : PluginTest<CombatOverhaul.CombatOverhaul>
{
    protected CombatOverhaulTest() => Load();
}
