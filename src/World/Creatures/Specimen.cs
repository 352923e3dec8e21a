using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
#if WINDOWS || XBOX
using Microsoft.Xna.Framework.Graphics.PackedVector;
#endif
using SpeciesALRE.World.Ecosystem;

#if WINDOWS || XBOX
using RGHalf = Microsoft.Xna.Framework.Graphics.PackedVector.Rg32;
#else
using RGHalf = Microsoft.Xna.Framework.Graphics.PackedVector.HalfVector2;
#endif

namespace SpeciesALRE.World.Creatures
{
  /// <summary>
  /// Maps together a collection of UpdatableStats.
  /// </summary>
  public class Specimen
  {
    #region UpdatableStats
    public FloatingStat age;
    public float actualSize;


    UpdatableStat energy;
    UpdatableStat health;
    UpdatableStat biomass;
    FloatingStat maxBiomass;
    UpdatableStat pregnancy;

    public UpdatableStat Energy
    {
      get
      {
        return energy;
      }
    }

    public UpdatableStat Health
    {
      get
      {
        return health;
      }
    }

    public UpdatableStat Biomass
    {
      get
      {
        return biomass;
      }
    }

    public UpdatableStat Pregnancy
    {
      get
      {
        return pregnancy;
      }
    }

    public float lastFrameTotalEnergy;
    public float totalEnergy;


    public BoundingSphere boundingSphere;

    public BoundingBox boundingBox;

    public float currentAgeEnergyLoss = 0f;

    public float EnergySpentOnChildhood;

    #endregion

    public Dictionary<string, IStat> StatCollection = new Dictionary<string, IStat>();

    RGHalf fertTemp;
    Biome currentBiome;

    internal void UpdateFertilityTemperature(EntityGrid vegeGrid, EnvironmentData eData, Vector2 fertilityTemperatureLocation, float absoluteTerrainWidth) {
      fertTemp = vegeGrid.GetFertilityTemperatureAtLocation(fertilityTemperatureLocation, absoluteTerrainWidth);
      currentBiome = eData.Biomes[vegeGrid.GetBiomeFromFertTemp(fertTemp)];
    }


    #region primaryBehaviorDials

    public float vegeConsumed = 0f;
    
    public float meatConsumed = 0f;

    public int childrenBirthed = 0;

    public float mutationRate = WorldOptions.globalMutationRate;

    public float externalTemperature;

    public bool isVirgin = true; 

    public bool isChild = true;

    public bool isMating = false;

    public bool newborn = false;

    #endregion




    #region stateBehaviorIndicators
    bool onFire = false;
    bool freezing = false;
    #endregion



    public Specimen(StatData sData)
    {
      energy = AddNewUpdatableStat(sData.UpdatableStatTypes["currentEnergy"], typeof(EnergyDeltaType));
      health = AddNewUpdatableStat(sData.UpdatableStatTypes["currentHealth"], typeof(HealthDeltaType));
      biomass = AddNewUpdatableStat(sData.UpdatableStatTypes["currentBiomass"], typeof(BiomassDeltaType));
      pregnancy = AddNewUpdatableStat(sData.UpdatableStatTypes["currentPregnancy"], typeof(PregnancyDeltaType));

      age = AddNewFloatingStat(sData.AllStatTypes["age"]);
      maxBiomass = AddNewFloatingStat(sData.AllStatTypes["maxBiomass"]);
    }

    public UpdatableStat AddNewUpdatableStat(StatDescription description, Type deltaEnumType)
    {
      UpdatableStat newStat = new UpdatableStat(description, deltaEnumType);
      this.StatCollection.Add(description.Name, newStat);
      return newStat;
    }

    public FloatingStat AddNewFloatingStat(StatDescription description)
    {
      FloatingStat newStat = new FloatingStat(description);
      this.StatCollection.Add(description.Name, newStat);
      return newStat;
    }


    public float Temperature {
      get { return fertTemp.ToVector2().X; }
    }

    public Biome CurrentBiome {
      get { return currentBiome; }
      set { currentBiome = value; }
    }

    internal void Reset()
    {
      age.Initialise(0f);
      maxBiomass.Initialise(0f);
      mutationRate = WorldOptions.globalMutationRate;
    }

    internal void InitialiseNewborn(Phenotype phenotype, Creature parentCreature)
    {
      boundingSphere = new BoundingSphere();
      boundingSphere.Radius = 0.1f;

      newborn = true;

      energy.Initialise(0f, 0f, phenotype.energyMax.Value);
      health.Initialise(parentCreature.Phenotype.birthEnergyCost, 0f, phenotype.hPMax.Value);
      biomass.Initialise(0f);
      maxBiomass.Initialise(0f);
      pregnancy.Initialise(0f, 0f, phenotype.birthEnergyCost);

      age.Initialise(0);

      actualSize = phenotype.childSize;


      isVirgin = true;
      isChild = true;
      isMating = false;
      childrenBirthed = 0;
      meatConsumed = 0;
      vegeConsumed = 0;

      EnergySpentOnChildhood = 0;
    }

    internal void InitialiseStarting(Phenotype phenotype)
    {
      boundingSphere = new BoundingSphere();
      boundingSphere.Radius = 0.1f;

      actualSize = phenotype.childSize;

      energy.Initialise(0, 0f, phenotype.energyMax.Value);
      health.Initialise(phenotype.birthEnergyCost, 0f, phenotype.hPMax.Value);
      biomass.Initialise(phenotype.birthEnergyCost);
      maxBiomass.Initialise(phenotype.birthEnergyCost);
      pregnancy.Initialise(0f, 0f, phenotype.birthEnergyCost);
      age.Initialise(0f);
      actualSize = phenotype.childSize;


      isVirgin = true;
      isChild = true;
      isMating = false;
      childrenBirthed = 0;
      meatConsumed = 0;
      vegeConsumed = 0;

      EnergySpentOnChildhood = 0;
    }


    public bool OnFire
    {
      get
      {
        return onFire;
      }
    }

    public bool Freezing
    {
      get
      {
        return freezing;
      }
    }

    public void GenerateEnergyChanges(Phenotype phenotype, BodyPlan bodyPlan, GameTime gameTime, float gameSpeedMultiplier)
    {
      lastFrameTotalEnergy = totalEnergy;
      totalEnergy = health.Value + energy.Value + biomass.Value;

      age.SetValue(age.Value + (float)gameTime.ElapsedGameTime.TotalSeconds * gameSpeedMultiplier);

      if (isChild) {
        float allowedChildCostAtTime = phenotype.childhoodCost.Value * MathHelper.Min((age.Value / phenotype.childhoodLength.Value), 1);
        float childhoodCost = allowedChildCostAtTime - EnergySpentOnChildhood;
        EnergySpentOnChildhood += childhoodCost;

        health.QueueChange(HealthDeltaType.ChildhoodGrowth, -childhoodCost);
      }

      Heal(phenotype, gameSpeedMultiplier, phenotype.healingRate);

      WasteBiomass(phenotype, gameSpeedMultiplier);

      onFire = false;
      freezing = false;
      float energyLoss = DetermineEnergyLoss(phenotype, Temperature);
      if (energyLoss < 0) {
        energyLoss *= energyLoss * gameSpeedMultiplier;
        health.QueueChange(HealthDeltaType.Hot, -energyLoss);
        if (energyLoss > 0.01f * gameSpeedMultiplier){
          health.QueueChange(HealthDeltaType.Hot, -energyLoss + (0.01f * gameSpeedMultiplier));
          if (energyLoss > 0.02f * gameSpeedMultiplier){
            health.QueueChange(HealthDeltaType.Hot, -energyLoss);
            onFire = true;
          }
        }
      }
      else {
        energyLoss *= energyLoss * gameSpeedMultiplier;
        health.QueueChange(HealthDeltaType.Cold, -energyLoss);
        if (energyLoss > 0.01f * gameSpeedMultiplier){
          health.QueueChange(HealthDeltaType.Cold, -energyLoss + (0.01f * gameSpeedMultiplier));
          if (energyLoss > 0.02f * gameSpeedMultiplier){
            health.QueueChange(HealthDeltaType.Cold, -energyLoss);
            freezing = true;
          }
        }
      }

      float normAge = MathHelper.Max((age.Value - phenotype.childhoodLength.Value) / (phenotype.LifeSpan - phenotype.childhoodLength.Value), 0);

      currentAgeEnergyLoss = (MathHelper.Lerp((normAge*normAge*normAge), normAge * 0.2f, phenotype.LifeSpanBias) * 0.1f) * WorldOptions.AgingRate;

      health.QueueChange(HealthDeltaType.Metabolism, -currentAgeEnergyLoss * gameSpeedMultiplier);
      energy.QueueChange(EnergyDeltaType.Droop, -bodyPlan.TotalDroop * bodyPlan.TotalDroop * gameSpeedMultiplier * 0.04f);
      energy.QueueChange(EnergyDeltaType.Balance, -bodyPlan.Balance * gameSpeedMultiplier * 0.04f);
      energy.QueueChange(EnergyDeltaType.CompressiveStress, -bodyPlan.CompressiveStress * gameSpeedMultiplier * 0.04f);
    }

    public void Heal(Phenotype phenotype, float gameSpeedMultiplier, float amount) {

      if (energy.Value > 0 && health.Value < phenotype.hPMax.Value)
      {
        energy.QueueChange(EnergyDeltaType.Healing, -amount * gameSpeedMultiplier);
        health.QueueChange(HealthDeltaType.Healing, amount * gameSpeedMultiplier);
      }
    }

    public void WasteBiomass(Phenotype phenotype, float gameSpeedMultiplier) {
      float senectentBiomass = phenotype.birthEnergyCost * 4; //Four levels of senectent
      if (Biomass.Value > senectentBiomass) {
        float waste = (Biomass.Value - senectentBiomass) * 0.01f;
        waste *= waste;
        waste *= gameSpeedMultiplier;
        Biomass.QueueChange(BiomassDeltaType.Waste, -waste);
      }
    }

    public void ResolveLastFramesEnergyChanges()
    {
      float energyUsed = energy.Resolve();
      if (energyUsed < 0) health.QueueChange(HealthDeltaType.LackOfEnergy, energyUsed);
      float damage = health.Resolve();
      if (damage < 0) biomass.QueueChange(BiomassDeltaType.Damage, damage);
      float damageUsed = biomass.Resolve();
      maxBiomass.SetValue(biomass.Maximum);
      float pregnancyChange = pregnancy.Resolve();
      if (pregnancyChange > 0) health.QueueChange(HealthDeltaType.Healing, pregnancyChange);
    }



    public float DetermineEnergyLoss(Phenotype phenotype, float temp)
    {
      externalTemperature = World.TemperatureToDegrees(temp);
      float hp = phenotype.hPMax.Value;
      float temperatureDelta = phenotype.Skin.OptimalTemperature - externalTemperature;
      float rawEnergyLoss = temperatureDelta * hp;

      float lossAsPercentage = rawEnergyLoss / 50000f; //This is a magic number. Sue me.
      return lossAsPercentage * WorldOptions.ClimateLossModifier;
    }

    internal void GrowOutOfChildhood(Phenotype phenotype, BodyPlan bodyPlan, float headScale)
    {
      if (age.Value > phenotype.childhoodLength.Value) {
        if (isChild) {
          actualSize = phenotype.adultSize;
          isChild = false;
          boundingSphere.Radius = (bodyPlan.LocalBoundingBox.Max - bodyPlan.LocalBoundingBox.Min).Length();
          bodyPlan.GrowOutOfChildhood(headScale);
        }
      }
    }

  }
}
