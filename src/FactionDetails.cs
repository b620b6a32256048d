/*
 * Gathers localised display text for one faction. Each field's key is "faction_" plus the
 * lowercased enum name plus a suffix, so a value named X reads faction_x, faction_x_description,
 * faction_x_terrain and so on. The parameterless constructor leaves every field at its default.
 */
using System;
using UnityEngine;


public class FactionDetails
{
    public RensaTro.Enums.Faction Faction { get; set; }

    public string Name { get; set; }
    public string Description { get; set; }
    public string PrincessName { get; set; }
    public string Speciality { get; set; }
    public string Population { get; set; }
    /// <summary>
    /// Neither constructor sets this, so it holds 0 unless a caller assigns it.
    /// </summary>
    public int AllianceLevel { get; set; }
    public string Language { get; set; }
    public string Terrain { get; set; }
    public string Climate { get; set; }

    public FactionDetails() { }

    public FactionDetails(RensaTro.Enums.Faction faction)
    {
        this.Faction = faction;
        // The name key has no suffix. Every line after this one appends its own suffix to the same
        // prefix.
        this.Name = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower());
        this.Description = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_description");
        this.PrincessName = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_princess");
        this.Speciality = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_specialty");
        this.Population = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_population");
        this.Language = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_language");
        this.Terrain = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_terrain");
        this.Climate = LocalisationSystem.GetLocalisedValue("faction_" + this.Faction.ToString().ToLower() + "_climate");
    }
}
