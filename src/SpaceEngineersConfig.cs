/*
 * Models the settings of a game dedicated server as a SettingStore with two sections:
 * SpaceEngineers, holding module-side values such as the SteamCMD path, and Config, a
 * MyConfigDedicated whose fields carry System.Xml.Serialization attributes so an XmlSerializer can
 * read and write them as one XML document. Gameplay values live in a SessionSettingsStore nested
 * inside Config, and the outer constructor copies that reference into a top-level SessionSettings
 * field so both paths reach one object. ModuleShared attributes on each field add labels,
 * provisioning defaults, related settings and selection sources. TemplateWorldsSelectionSource
 * supplies the choices for DefaultStartWorld by listing folders in the application's worlds
 * directory.
 */
using ModuleShared;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace SpaceEngineersModule
{
    public class SpaceEngineersConfig : SettingStore
    {
        /// <summary>
        /// Shares its object with Config.SessionSettings instead of holding a separate copy,
        /// because SessionSettingsStore is a class and the constructor assigns the reference, so a
        /// change made through either path shows through the other.
        /// </summary>
        public SessionSettingsStore SessionSettings;

        /// <summary>
        /// Field initializers run before this body, so Config and its own new SessionSettingsStore
        /// already exist when they are read here; without the assignment below, SessionSettings
        /// would stay null.
        /// </summary>
        public SpaceEngineersConfig()
        {
            // If Config or Config.SessionSettings is later replaced by another instance, this
            // field keeps pointing at the old object, and the two paths no longer refer to the
            // same settings.
            SessionSettings = Config.SessionSettings;
        }

        /// <summary>
        /// Written to XML by member name (SAFE, NORMAL, CATACLYSM, CATACLYSM_UNREAL), since no
        /// XmlEnum attribute overrides them; renaming a member changes the stored text, and
        /// existing files holding the old name then fail to deserialize. EnumDisplayName is not an
        /// XmlEnum attribute, so a label such as "UNREAL CATACLYSM" never reaches the stored text.
        /// </summary>
        [Serializable]
        public enum EnviromentHostilityEnum
        {
            [EnumDisplayName("Safe", description: "", experimental: "")]
            SAFE,
            [EnumDisplayName("Normal", description: "", experimental: "")]
            NORMAL,
            [EnumDisplayName("Cataclysmic", description: "", experimental: "")]
            CATACLYSM,
            [EnumDisplayName("UNREAL CATACLYSM", description: "", experimental: "")]
            CATACLYSM_UNREAL
        }

        /// <summary>
        /// Carries no EnumDisplayName attributes, unlike the other two enums. Survival is the
        /// implicit zero value and Creative is 1. XML stores the names, so reordering affects only
        /// numeric uses.
        /// </summary>
        [Serializable]
        public enum GameModeEnum
        {
            Survival,
            Creative
        }

        /// <summary>
        /// The stored XML text for these is the member name, for example EasyStart1, and not the
        /// label "Easy Start 1".
        /// </summary>
        [Serializable]
        public enum ScenarioEnum
        {
            [EnumDisplayName("Easy Start 1", description: "", experimental: "")]
            EasyStart1,
            [EnumDisplayName("Easy Start 2", description: "", experimental: "")]
            EasyStart2,
            [EnumDisplayName("Survival", description: "", experimental: "")]
            Survival,
            [EnumDisplayName("Crashed Red Ship", description: "", experimental: "")]
            CrashedRedShip,
            [EnumDisplayName("Two Platforms", description: "", experimental: "")]
            TwoPlatforms,
            [EnumDisplayName("Asteroids", description: "", experimental: "")]
            Asteroids,
            [EnumDisplayName("Empty World", description: "", experimental: "")]
            EmptyWorld
        }

        /// <summary>
        /// Lists candidate template worlds for DefaultStartWorld, which names this method through
        /// its StringSelectionSource attribute. The context argument is not read. The app argument
        /// must be a SpaceEngineersApp: the direct cast throws InvalidCastException for any other
        /// IApplicationWrapper, and a null app becomes a NullReferenceException when WorldsDir is
        /// read.
        /// </summary>
        public static IEnumerable<string> TemplateWorldsSelectionSource(object context, IApplicationWrapper app)
        {
            var worldsDir = new DirectoryInfo(((SpaceEngineersApp) app).WorldsDir);
            // A missing worlds directory yields an empty sequence instead of letting
            // GetDirectories throw DirectoryNotFoundException.
            if (!worldsDir.Exists)
                return Enumerable.Empty<string>();
            // Returns only immediate subfolder names, with no full paths or nested folders. For a
            // worlds directory containing Alpha/ and Beta/Saves/, the result is Alpha and Beta.
            // GetDirectories runs now, but the Select projection is lazy, so names are produced as
            // the caller enumerates.
            return worldsDir.GetDirectories().Select(d => d.Name);
        }

        /// <summary>
        /// Module-side section that is not a field of MyConfigDedicated and has no XmlElement
        /// attributes, so none of its values appear in the dedicated server XML document.
        /// </summary>
        public class SpaceEngineersSettings : SettingSectionStore
        {
            public SpaceEngineersSettings()
            {
            }
            /// <summary>
            /// This is a relative path. If it is passed as-is to file APIs, it resolves against the
            /// process's current working directory.
            /// </summary>
            public string SteamCMDPath = "./spaceengineers/";
            public bool UseTorch;
        }

        /// <summary>
        /// Created by its initializer, so this section is never null on a new instance.
        /// </summary>
        public SpaceEngineersSettings SpaceEngineers = new SpaceEngineersSettings();

        /// <summary>
        /// Holds the whole dedicated server document. Its own initializer creates the nested
        /// SessionSettingsStore, so a new SpaceEngineersConfig starts with a full tree of defaults.
        /// </summary>
        public MyConfigDedicated Config = new MyConfigDedicated();

        /// <summary>
        /// The XML names come from each ElementName, not from the C# field names, so renaming a
        /// field leaves stored files readable. Editing an ElementName makes the serializer skip the
        /// old element on load, and the field keeps its default. When this store is nested in
        /// MyConfigDedicated, the XmlElement on that field names it; here the XmlRoot gives the
        /// same name when it is serialized alone. Fields with no initializer start at their type
        /// default: false, 0 or the first enum member.
        /// </summary>
        [Serializable]
        [XmlRoot(ElementName = "SessionSettings")]
        [Description("Gameplay Settings")]
        public class SessionSettingsStore : SettingSectionStore
        {
            public SessionSettingsStore()
            {
            }

            /// <summary>
            /// Set explicitly to Survival, which is also the zero value an uninitialised
            /// GameModeEnum would hold.
            /// </summary>
            [WebSetting("Game Mode", "Specify whether you want a survival or creative mode server.")]
            [XmlElement(ElementName = "GameMode")]
            public GameModeEnum GameMode = GameModeEnum.Survival;

            /// <summary>
            /// There is no initializer, so a new instance starts at SAFE, the first member and zero
            /// value of EnviromentHostilityEnum.
            /// </summary>
            [WebSetting("Environment Hostility", "What should the environment be like?")]
            [XmlElement(ElementName = "EnvironmentHostility")]
            public EnviromentHostilityEnum EnvironmentHostility;

            [WebSetting("Enable Copy and Paste", "Can players copy and paste stuff (Creative only)")]
            [XmlElement(ElementName = "EnableCopyPaste")]
            public bool EnableCopyPaste;

            [WebSetting("Simplified Simulation")]
            [XmlElement(ElementName = "SimplifiedSimulation")]
            public bool SimplifiedSimulation;

            [WebSetting("Spectator Mode", "Should people be able to spectate")]
            [XmlElement(ElementName = "EnableSpectator")]
            public bool EnableSpectator;

            [WebSetting("World Size", "How big should the world be?")]
            [XmlElement(ElementName = "WorldSizeKm")]
            public int WorldSizeKm;

            [WebSetting("Reset Ownership", "Reset ownership on death if there isn't a player/shared medical room")]
            [XmlElement(ElementName = "ResetOwnership")]
            public bool ResetOwnership;

            [WebSetting("Realistic Sound", "Should players hear all sounds or just sounds that are generated on his/her body or cockpit/ship")]
            [XmlElement(ElementName = "RealisticSound")]
            public bool RealisticSound;

            [WebSetting("Permadeath", "Whether or not death should be permanent, resetting your inventory and status if you rejoin")]
            [XmlElement(ElementName = "PermanentDeath")]
            public bool PermanentDeath;

            /// <summary>
            /// MaxGridSize, MaxBlocksPerPlayer and MaxFactionsCount are floats without
            /// initializers, so each starts at 0 until loaded from XML.
            /// </summary>
            [WebSetting("Max Grid Size")]
            [XmlElement(ElementName = "MaxGridSize")]
            public float MaxGridSize;

            [WebSetting("Max Blocks Per Player")]
            [XmlElement(ElementName = "MaxBlocksPerPlayer")]
            public float MaxBlocksPerPlayer;

            [WebSetting("Max Factions Count")]
            [XmlElement(ElementName = "MaxFactionsCount")]
            public float MaxFactionsCount;

            [WebSetting("Enable Saving")]
            [XmlElement(ElementName = "EnableSaving")]
            public bool EnableSaving;

            [WebSetting("Infinite Ammo")]
            [XmlElement(ElementName = "InfiniteAmmo")]
            public bool InfiniteAmmo;

            [WebSetting("Enable Container Drops")]
            [XmlElement(ElementName = "EnableContainerDrops")]
            public bool EnableContainerDrops;

            [WebSetting("Procedural Seed")]
            [XmlElement(ElementName = "ProceduralSeed")]
            public int ProceduralSeed;

            [WebSetting("Enable Encounters")]
            [XmlElement(ElementName = "EnableEncounters")]
            public bool EnableEncounters;

            [WebSetting("Station Voxel Support")]
            [XmlElement(ElementName = "StationVoxelSupport")]
            public bool StationVoxelSupport;

            [WebSetting("Scenario Edit Mode")]
            [XmlElement(ElementName = "ScenarioEditMode")]
            public bool ScenarioEditMode;

            [WebSetting("Scenario")]
            [XmlElement(ElementName = "Scenario")]
            public bool Scenario;

            [WebSetting("Can Join Running")]
            [XmlElement(ElementName = "CanJoinRunning")]
            public bool CanJoinRunning;

            [WebSetting("Start In Respawn Screen")]
            [XmlElement(ElementName = "StartInRespawnScreen")]
            public bool StartInRespawnScreen;

            [WebSetting("Enable Drones")]
            [XmlElement(ElementName = "EnableDrones")]
            public bool EnableDrones;

            [WebSetting("Enable Wolfs")]
            [XmlElement(ElementName = "EnableWolfs")]
            public bool EnableWolfs;

            [WebSetting("Enable Spiders")]
            [XmlElement(ElementName = "EnableSpiders")]
            public bool EnableSpiders;

            [WebSetting("Enable Structural Simulation")]
            [XmlElement(ElementName = "EnableStructuralSimulation")]
            public bool EnableStructuralSimulation;

            [WebSetting("Enable Scripter Role")]
            [XmlElement(ElementName = "EnableScripterRole")]
            public bool EnableScripterRole;

            [WebSetting("Enable Selective Physics Updates")]
            [XmlElement(ElementName = "EnableSelectivePhysicsUpdates")]
            public bool EnableSelectivePhysicsUpdates;

            [WebSetting("Enable Turrets Friendly Fire")]
            [XmlElement(ElementName = "EnableTurretsFriendlyFire")]
            public bool EnableTurretsFriendlyFire;

            [WebSetting("Enable Subgrid Damage")]
            [XmlElement(ElementName = "EnableSubgridDamage")]
            public bool EnableSubgridDamage;

            [WebSetting("Experimental Mode")]
            [XmlElement(ElementName = "ExperimentalMode")]
            public bool ExperimentalMode;

            [WebSetting("Family Sharing")]
            [XmlElement(ElementName = "FamilySharing")]
            public bool FamilySharing;

            [WebSetting("Remove Old Identities H")]
            [XmlElement(ElementName = "RemoveOldIdentitiesH")]
            public float RemoveOldIdentitiesH;

            [WebSetting("AFK Timeount Min")]
            [XmlElement(ElementName = "AFKTimeountMin")]
            public float AFKTimeountMin;

            [WebSetting("Optimal Grid Count")]
            [XmlElement(ElementName = "OptimalGridCount")]
            public float OptimalGridCount;

            [WebSetting("Player Inactivity Threshold")]
            [XmlElement(ElementName = "PlayerInactivityThreshold")]
            public float PlayerInactivityThreshold;

            [WebSetting("Enable Research")]
            [XmlElement(ElementName = "EnableResearch")]
            public bool EnableResearch;

            [WebSetting("Enable Good Bot Hints")]
            [XmlElement(ElementName = "EnableGoodBotHints")]
            public bool EnableGoodBotHints;

            [WebSetting("Enable Autorespawn")]
            [XmlElement(ElementName = "EnableAutorespawn")]
            public bool EnableAutorespawn;

            [WebSetting("Enable Bounty Contracts")]
            [XmlElement(ElementName = "EnableBountyContracts")]
            public bool EnableBountyContracts;

            [WebSetting("Enable Supergridding")]
            [XmlElement(ElementName = "EnableSupergridding")]
            public bool EnableSupergridding;

            [WebSetting("Enable Economy")]
            [XmlElement(ElementName = "EnableEconomy")]
            public bool EnableEconomy;

            [WebSetting("Use Console PCU")]
            [XmlElement(ElementName = "UseConsolePCU")]
            public bool UseConsolePCU;

            [WebSetting("Offensive Words Filtering")]
            [XmlElement(ElementName = "OffensiveWordsFiltering")]
            public bool OffensiveWordsFiltering;

            [WebSetting("Enable Match Component")]
            [XmlElement(ElementName = "EnableMatchComponent")]
            public bool EnableMatchComponent;

            /// <summary>
            /// PreMatchDuration, MatchDuration and PostMatchDuration are ints with no initializer,
            /// so each starts at 0. XML text with a fractional part, such as 2.5, cannot be parsed
            /// into them.
            /// </summary>
            [WebSetting("Pre Match Duration")]
            [XmlElement(ElementName = "PreMatchDuration")]
            public int PreMatchDuration;

            [WebSetting("Match Duration")]
            [XmlElement(ElementName = "MatchDuration")]
            public int MatchDuration;

            [WebSetting("Post Match Duration")]
            [XmlElement(ElementName = "PostMatchDuration")]
            public int PostMatchDuration;

            [WebSetting("Enable Team Balancing")]
            [XmlElement(ElementName = "EnableTeamBalancing")]
            public bool EnableTeamBalancing;

            [WebSetting("Enable Gamepad Aim Assist")]
            [XmlElement(ElementName = "EnableGamepadAimAssist")]
            public bool EnableGamepadAimAssist;

            [WebSetting("Enable Faction Player Names")]
            [XmlElement(ElementName = "EnableFactionPlayerNames")]
            public bool EnableFactionPlayerNames;

            /// <summary>
            /// Starts at 1F, a factor of one. By its description text, a value of 3 would make
            /// inventories three times bigger.
            /// </summary>
            [WebSetting(
                "Inventory Size Multiplier",
                "How many times bigger should a players inventory be?"
            )]
            [XmlElement(ElementName = "InventorySizeMultiplier")]
            public float InventorySizeMultiplier = 1F;

            [WebSetting(
                "Assembler Speed Multiplier",
                "How many times faster should Assemblers be?"
            )]
            [XmlElement(ElementName = "AssemblerSpeedMultiplier")]
            public float AssemblerSpeedMultiplier = 1F;

            [WebSetting(
                "Assembler Efficiency Multiplier",
                "How many times efficient should Assemblers be?"
            )]
            [XmlElement(ElementName = "AssemblerEfficiencyMultiplier")]
            public float AssemblerEfficiencyMultiplier = 1F;

            [WebSetting(
                "Refinery Speed Multiplier",
                "How many times efficient should Refinerys be?"
            )]
            [XmlElement(ElementName = "RefinerySpeedMultiplier")]
            public float RefinerySpeedMultiplier = 1F;

            /// <summary>
            /// Has no WebSetting attribute, unlike most of its neighbours, and is a free string
            /// rather than an enum. Any text placed here is serialized unchanged, with no check
            /// against a fixed set of modes.
            /// </summary>
            [XmlElement(ElementName = "OnlineMode")]
            public string OnlineMode = "PUBLIC";

            [WebSetting("Max players", "How many players should be allowed on the server?")]
            [XmlElement(ElementName = "MaxPlayers")]
            public int MaxPlayers = 12;

            [WebSetting("Max Floating Objects", "How much stuff should float in space?")]
            [XmlElement(ElementName = "MaxFloatingObjects")]
            public int MaxFloatingObjects = 256;

            [WebSetting("Auto healing", "Should players automatically regenerate health?")]
            [XmlElement(ElementName = "AutoHealing")]
            public bool AutoHealing = true;

            [WebSetting("Weapons Enabled", "Are weapons enabled?")]
            [XmlElement(ElementName = "WeaponsEnabled")]
            public bool WeaponsEnabled = true;

            [WebSetting("Weather System")]
            [XmlElement(ElementName = "WeatherSystem")]
            public bool WeatherSystem = true;

            [WebSetting("Player Names on the HUD", "Should player names appear on the HUD?")]
            [XmlElement(ElementName = "ShowPlayerNamesOnHud")]
            public bool ShowPlayerNamesOnHud = true;

            [WebSetting("Thruster Damage", "Should Thrusters damage blocks?")]
            [XmlElement(ElementName = "ThrusterDamage")]
            public bool ThrusterDamage = true;

            [WebSetting("Cargo Ships Enabled", "Should cargo ships spawn?")]
            [XmlElement(ElementName = "CargoShipsEnabled")]
            public bool CargoShipsEnabled = true;

            [WebSetting("Only 1 respawn ship", "If a player spawns a respawn ship, it will despawn when they get another one or disconnect")]
            [XmlElement(ElementName = "RespawnShipDelete")]
            public bool RespawnShipDelete = true;

            [WebSetting("Welder Speed Multiplier", "How fast should the welder be?")]
            [XmlElement(ElementName = "WelderSpeedMultiplier")]
            public float WelderSpeedMultiplier = 1F;

            [WebSetting("Grinder Speed Multiplier", "How fast should the grinder be?")]
            [XmlElement(ElementName = "GrinderSpeedMultiplier")]
            public float GrinderSpeedMultiplier = 1F;

            /// <summary>
            /// The only speed multiplier in this section whose default is below one: 0.33F rather
            /// than 1F.
            /// </summary>
            [WebSetting("Hack Speed Multiplier", "Speed of hacking")]
            [XmlElement(ElementName = "HackSpeedMultiplier")]
            public float HackSpeedMultiplier = 0.33F;

            [WebSetting("Autosave time", "How often should the game wait in minutes before autosaving?")]
            [XmlElement(ElementName = "AutoSaveInMinutes")]
            public int AutoSaveInMinutes = 5;

            [WebSetting("Spawn Ship Time Multiplier", "How fast should ships be spawned?")]
            [XmlElement(ElementName = "SpawnShipTimeMultiplier")]
            public float SpawnShipTimeMultiplier = 1F;

            [WebSetting("Destructible Blocks", "Are blocks able to be destroyed?")]
            [XmlElement(ElementName = "DestructibleBlocks")]
            public bool DestructibleBlocks = true;

            [WebSetting("In-game Scripting", "Should players be able to use the in-game scripting tools")]
            [XmlElement(ElementName = "EnableIngameScripts")]
            public bool EnableIngameScripts = true;

            [WebSetting("View Distance", "How far can you see?")]
            [XmlElement(ElementName = "ViewDistance")]
            public int ViewDistance = 20000;

            [WebSetting("Tool Shaking", "Should the tool shake when being used?")]
            [XmlElement(ElementName = "EnableToolShake")]
            public bool EnableToolShake = true;

            /// <summary>
            /// Carries only its XML mapping and no WebSetting attribute, like OnlineMode; its
            /// default is 1.
            /// </summary>
            [XmlElement(ElementName = "VoxelGeneratorVersion")]
            public int VoxelGeneratorVersion = 1;

            [WebSetting("Enable Oxygen", "Oxygen? You know that stuff you breath")]
            [XmlElement(ElementName = "EnableOxygen")]
            public bool EnableOxygen = true;

            /// <summary>
            /// Defaults to 10F, not the 1F used by InventorySizeMultiplier, so block inventories
            /// start ten times their base size while player inventories start unscaled.
            /// </summary>
            [WebSetting("Blocks Inventory Size Multiplier")]
            [XmlElement(ElementName = "BlocksInventorySizeMultiplier")]
            public float BlocksInventorySizeMultiplier = 10F;

            [WebSetting("Max Backup Saves")]
            [XmlElement(ElementName = "MaxBackupSaves")]
            public float MaxBackupSaves = 250F;

            [WebSetting("Total PCU")]
            [XmlElement(ElementName = "TotalPCU")]
            public float TotalPCU = 100000F;

            [WebSetting("Pirate PCU")]
            [XmlElement(ElementName = "PiratePCU")]
            public float PiratePCU = 50000F;

            /// <summary>
            /// Kept as a free string with default "NONE"; no enum limits which values are written
            /// to or read from the XML.
            /// </summary>
            [WebSetting("Block Limits Enabled")]
            [XmlElement(ElementName = "BlockLimitsEnabled")]
            public string BlockLimitsEnabled = "NONE";

            [WebSetting("Enable Remote Block Removal")]
            [XmlElement(ElementName = "EnableRemoteBlockRemoval")]
            public bool EnableRemoteBlockRemoval = true;

            [WebSetting("Procedural Density")]
            [XmlElement(ElementName = "ProceduralDensity")]
            public float ProceduralDensity = 0.4F;

            [WebSetting("Enable Oxygen Pressurization")]
            [XmlElement(ElementName = "EnableOxygenPressurization")]
            public bool EnableOxygenPressurization = true;

            [WebSetting("Enable PCU Trading")]
            [XmlElement(ElementName = "EnablePcuTrading")]
            public bool EnablePcuTrading = true;

            [WebSetting("Enable3rd Person View")]
            [XmlElement(ElementName = "Enable3rdPersonView")]
            public bool Enable3rdPersonView = true;

            [WebSetting("Enable Convert To Station")]
            [XmlElement(ElementName = "EnableConvertToStation")]
            public bool EnableConvertToStation = true;

            [WebSetting("Enable Sun Rotation")]
            [XmlElement(ElementName = "EnableSunRotation")]
            public bool EnableSunRotation = true;

            [WebSetting("Enable Respawn Ships")]
            [XmlElement(ElementName = "EnableRespawnShips")]
            public bool EnableRespawnShips = true;

            [WebSetting("Physics Iterations")]
            [XmlElement(ElementName = "PhysicsIterations")]
            public float PhysicsIterations = 6F;

            /// <summary>
            /// The literal is a float just below 120. Near 120 the float step is about 0.0000076,
            /// and 120 minus 119.99999 is 0.00001, so the value rounds to a float distinct from
            /// 120F rather than to 120 itself.
            /// </summary>
            [WebSetting("Sun Rotation Interval Minutes")]
            [XmlElement(ElementName = "SunRotationIntervalMinutes")]
            public float SunRotationIntervalMinutes = 119.99999F;

            [WebSetting("Enable Jetpack")]
            [XmlElement(ElementName = "EnableJetpack")]
            public bool EnableJetpack = true;

            [WebSetting("Spawn With Tools")]
            [XmlElement(ElementName = "SpawnWithTools")]
            public bool SpawnWithTools = true;

            [WebSetting("Enable Voxel Destruction")]
            [XmlElement(ElementName = "EnableVoxelDestruction")]
            public bool EnableVoxelDestruction = true;

            [WebSetting("Max Drones")]
            [XmlElement(ElementName = "MaxDrones")]
            public float MaxDrones = 5F;

            [WebSetting("Flora Density Multiplier")]
            [XmlElement(ElementName = "FloraDensityMultiplier")]
            public float FloraDensityMultiplier = 1F;

            [WebSetting("Max Active Fracture Pieces")]
            [XmlElement(ElementName = "MaxActiveFracturePieces")]
            public float MaxActiveFracturePieces = 50F;

            /// <summary>
            /// The defaults keep this minimum, 15F, below the matching maximum of 20F that follows.
            /// The two are separate fields with no link between them in this class.
            /// </summary>
            [WebSetting("Min Drop Container Respawn Time")]
            [XmlElement(ElementName = "MinDropContainerRespawnTime")]
            public float MinDropContainerRespawnTime = 15F;

            [WebSetting("Max Drop Container Respawn Time")]
            [XmlElement(ElementName = "MaxDropContainerRespawnTime")]
            public float MaxDropContainerRespawnTime = 20F;

            [WebSetting("Sync Distance")]
            [XmlElement(ElementName = "SyncDistance")]
            public float SyncDistance = 3000F;

            [WebSetting("Adaptive Simulation Quality")]
            [XmlElement(ElementName = "AdaptiveSimulationQuality")]
            public bool AdaptiveSimulationQuality = true;

            [WebSetting("Enable Voxel Hand")]
            [XmlElement(ElementName = "EnableVoxelHand")]
            public bool EnableVoxelHand = true;

            [WebSetting("Trash Removal Enabled")]
            [XmlElement(ElementName = "TrashRemovalEnabled")]
            public bool TrashRemovalEnabled = true;

            [WebSetting("Stop Grids Period Min")]
            [XmlElement(ElementName = "StopGridsPeriodMin")]
            public float StopGridsPeriodMin = 30F;

            [WebSetting("Trash Flags Value")]
            [XmlElement(ElementName = "TrashFlagsValue")]
            public float TrashFlagsValue = 7706F;

            [WebSetting("Block Count Threshold")]
            [XmlElement(ElementName = "BlockCountThreshold")]
            public float BlockCountThreshold = 5F;

            [WebSetting("Player Distance Threshold")]
            [XmlElement(ElementName = "PlayerDistanceThreshold")]
            public float PlayerDistanceThreshold = 1000F;

            [WebSetting("Player Character Removal Threshold")]
            [XmlElement(ElementName = "PlayerCharacterRemovalThreshold")]
            public float PlayerCharacterRemovalThreshold = 15F;

            [WebSetting("Voxel Trash Removal Enabled")]
            [XmlElement(ElementName = "VoxelTrashRemovalEnabled")]
            public bool VoxelTrashRemovalEnabled = true;

            [WebSetting("Voxel Player Distance Threshold")]
            [XmlElement(ElementName = "VoxelPlayerDistanceThreshold")]
            public float VoxelPlayerDistanceThreshold = 5000F;

            [WebSetting("Voxel Grid Distance Threshold")]
            [XmlElement(ElementName = "VoxelGridDistanceThreshold")]
            public float VoxelGridDistanceThreshold = 5000F;

            [WebSetting("Voxel Age Threshold")]
            [XmlElement(ElementName = "VoxelAgeThreshold")]
            public float VoxelAgeThreshold = 600F;

            [WebSetting("Optimal Spawn Distance")]
            [XmlElement(ElementName = "OptimalSpawnDistance")]
            public float OptimalSpawnDistance = 16000F;

            [WebSetting("Deposits Count Coefficient")]
            [XmlElement(ElementName = "DepositsCountCoefficient")]
            public float DepositsCountCoefficient = 1.125F;

            [WebSetting("Deposit Size Denominator")]
            [XmlElement(ElementName = "DepositSizeDenominator")]
            public float DepositSizeDenominator = 75F;

            [WebSetting("Harvest Ratio Multiplier")]
            [XmlElement(ElementName = "HarvestRatioMultiplier")]
            public float HarvestRatioMultiplier = 0.85F;

            [WebSetting("Trade Factions Count")]
            [XmlElement(ElementName = "TradeFactionsCount")]
            public float TradeFactionsCount = 12F;

            /// <summary>
            /// Declared as double but initialised with float literals. 10000000F and the 30000000F
            /// used below are both exactly representable as float, so widening gives exactly
            /// 10000000 and 30000000 with no rounding.
            /// </summary>
            [WebSetting("Stations Distance Inner Radius")]
            [XmlElement(ElementName = "StationsDistanceInnerRadius")]
            public double StationsDistanceInnerRadius = 10000000F;

            [WebSetting("Stations Distance Outer Radius Start")]
            [XmlElement(ElementName = "StationsDistanceOuterRadiusStart")]
            public double StationsDistanceOuterRadiusStart = 10000000F;

            [WebSetting("Stations Distance Outer Radius End")]
            [XmlElement(ElementName = "StationsDistanceOuterRadiusEnd")]
            public double StationsDistanceOuterRadiusEnd = 30000000F;

            [WebSetting("Economy Tick In Seconds")]
            [XmlElement(ElementName = "EconomyTickInSeconds")]
            public float EconomyTickInSeconds = 1200F;

            [WebSetting("Predefined Asteroids")]
            [XmlElement(ElementName = "PredefinedAsteroids")]
            public bool PredefinedAsteroids = true;

            [WebSetting("Max Planets")]
            [XmlElement(ElementName = "MaxPlanets")]
            public int MaxPlanets = 99;

            [WebSetting("Adjustable Max Vehicle Speed")]
            [XmlElement(ElementName = "AdjustableMaxVehicleSpeed")]
            public bool AdjustableMaxVehicleSpeed = true;

            [WebSetting("Enable Friendly Fire")]
            [XmlElement(ElementName = "EnableFriendlyFire")]
            public bool EnableFriendlyFire = true;

            /// <summary>
            /// An int, unlike the float multipliers elsewhere, so it holds only whole factors; XML
            /// text such as 1.5 cannot be parsed into it, and the same holds for
            /// EnvironmentDamageMultiplier.
            /// </summary>
            [WebSetting("Character Speed Multiplier")]
            [XmlElement(ElementName = "CharacterSpeedMultiplier")]
            public int CharacterSpeedMultiplier = 1;

            [WebSetting("Enable Recoil")]
            [XmlElement(ElementName = "EnableRecoil")]
            public bool EnableRecoil = true;

            [WebSetting("Environment Damage Multiplier")]
            [XmlElement(ElementName = "EnvironmentDamageMultiplier")]
            public int EnvironmentDamageMultiplier = 1;

            /// <summary>
            /// A whole-number int with default 5, so fractional XML text fails to parse here as
            /// well.
            /// </summary>
            [WebSetting("Backpack Despawn Timer")]
            [XmlElement(ElementName = "BackpackDespawnTimer")]
            public int BackpackDespawnTimer = 5;
        }

        /// <summary>
        /// Root of the dedicated server XML document. Fields marked XmlElement or XmlArray are
        /// written under their given names. DefaultStartWorld, marked XmlIgnore, is neither read
        /// nor written. SessionSettings is written as a nested element.
        /// </summary>
        [Serializable]
        [XmlRoot(ElementName = "MyConfigDedicated")]
        [Description("Server configuration")]
        public class MyConfigDedicated : SettingSectionStore
        {
            public MyConfigDedicated()
            {
            }

            [WebSetting("API Enabled", "Whether or note the remote API should be enabled.")]
            [XmlElement(ElementName = "RemoteApiEnabled")]
            public bool RemoteApiEnabled;

            /// <summary>
            /// Holds ids as strings while each item is written as an unsignedLong element, so the
            /// text round-trips as given without being parsed as a number. There is no initializer,
            /// so the list is null until loaded or assigned.
            /// </summary>
            [WebSetting("Administrators", "IDs users that are administrators")]
            [XmlArray("Administrators")]
            [XmlArrayItem("unsignedLong")]
            public List<string> Administrators;

            /// <summary>
            /// Each item must parse as an unsigned 64-bit integer when read from XML, and a
            /// non-numeric item makes the XmlSerializer throw. The list starts null, like
            /// Administrators.
            /// </summary>
            [WebSetting("Banned Users", "IDs for banned users")]
            [XmlArray("Banned")]
            [XmlArrayItem("unsignedLong")]
            public List<ulong> Banned;

            [WebSetting("Save chat to log")]
            [XmlElement(ElementName = "SaveChatToLog")]
            public bool SaveChatToLog;
            /// <summary>
            /// PauseGameWhenEmpty and IgnoreLastSession carry only their XML mapping and no
            /// WebSetting attribute, and both default to false.
            /// </summary>
            [XmlElement(ElementName = "PauseGameWhenEmpty")]
            public bool PauseGameWhenEmpty;
            [XmlElement(ElementName = "IgnoreLastSession")]
            public bool IgnoreLastSession;

            /// <summary>
            /// Written inside this document under the SessionSettings element. The outer
            /// SpaceEngineersConfig reads this reference in its constructor, so it must be non-null
            /// by then, which this initializer ensures.
            /// </summary>
            [XmlElement(ElementName = "SessionSettings")]
            [IgnoreSetting]
            public SessionSettingsStore SessionSettings = new SessionSettingsStore();

            [WebSetting("IP Binding", "What IP to bind to")]
            [ProvisionSetting("IP Binding", "IPAddress")]
            [StringSelectionSource(typeof(SelectionSources), nameof(SelectionSources.IPSelectionSource), false)]
            [XmlElement(ElementName = "IP")]
            public string IP = IPAddress.Any.ToString();

            /// <summary>
            /// The ProvisionSetting default of 27016 repeats the field initializer, so changing one
            /// without the other leaves two different defaults. RelatedSetting receives nameof(IP),
            /// the string "IP", so it follows a rename of the IP field.
            /// </summary>
            [WebSetting("Server Port", "What port should the server listen on?", unit: "UDP")]
            [ProvisionSetting("Server Port", "UDPPort", 27016)]
            [XmlElement(ElementName = "ServerPort")]
            [RelatedSetting(nameof(IP))]
            public int ServerPort = 27016;

            /// <summary>
            /// Uses the same pairing as ServerPort: the initializer and ProvisionSetting both give
            /// 27020 and need to change together.
            /// </summary>
            [WebSetting("API Port", "What port should the server listen on for its API?", unit: "UDP")]
            [ProvisionSetting("API Port", "UDPPort", 27020)]
            [XmlElement(ElementName = "RemoteApiPort")]
            [RelatedSetting(nameof(IP))]
            public int RemoteApiPort = 27020;

            [WebSetting("Remote Security Key", "Password for use with the remote API")]
            [XmlElement(ElementName = "RemoteSecurityKey")]
            [StoreEncrypted(false)]
            public string RemoteSecurityKey = "";

            /// <summary>
            /// Unlike the two ports above, it has no RelatedSetting pointing at IP. Its initializer
            /// and ProvisionSetting both give 8766.
            /// </summary>
            [WebSetting("Steam Port", "What port should the server be queryable on?", unit: "UDP")]
            [ProvisionSetting("Steam Query Port", "UDPPort", 8766)]
            [XmlElement(ElementName = "SteamPort")]
            public int SteamPort = 8766;

            [WebSetting("Asteroid Amount", "How many Asteroids should spawn?")]
            [XmlElement(ElementName = "AsteroidAmount")]
            public int AsteroidAmount = 4;

            /// <summary>
            /// A string rather than a number, with default "0", so the id is written to XML as text
            /// and not validated as numeric here.
            /// </summary>
            [WebSetting("Group ID", "Steam Group ID")]
            [XmlElement(ElementName = "GroupID")]
            public string GroupID = "0";

            [WebSetting("Server Name", "What should the server be called?")]
            [XmlElement(ElementName = "ServerName")]
            public string ServerName = "Powered by AMP";

            [WebSetting("Server Description")]
            [XmlElement(ElementName = "ServerDescription")]
            public string ServerDescription = "My AMP Powered Space Engineers Server";

            [WebSetting("Message of the Day")]
            [XmlElement(ElementName = "MessageOfTheDay")]
            public string MessageOfTheDay = "Welcome to my Space Engineers Server, powered by AMP!";

            [WebSetting("Message of the Day URL")]
            [XmlElement(ElementName = "MessageOfTheDayUrl")]
            public string MessageOfTheDayUrl = "";

            /// <summary>
            /// WorldName and the LoadWorld field below both default to "World" and have no
            /// WebSetting attribute. They are separate fields, so editing one leaves the other as
            /// it was.
            /// </summary>
            [XmlElement(ElementName = "WorldName")]
            public string WorldName = "World";

            [XmlElement(ElementName = "LoadWorld")]
            public string LoadWorld = "World";

            /// <summary>
            /// XmlIgnore keeps this field out of the serialized document. Its choices come from
            /// TemplateWorldsSelectionSource, which lists subfolder names of the worlds directory,
            /// so the default "Star System" appears among them only if a folder of that name
            /// exists.
            /// </summary>
            [XmlIgnore]
            [StringSelectionSource(typeof(SpaceEngineersConfig), nameof(TemplateWorldsSelectionSource), false)]
            [WebSetting("Default start world", "Which world template should be used when no world already exists", dataType: WebSettingAttribute.VariableDataTypes.Combo)]
            public string DefaultStartWorld = "Star System";

            /// <summary>
            /// Carries only its XML mapping, like WorldName and LoadWorld, with no WebSetting or
            /// selection source attached.
            /// </summary>
            [XmlElement(ElementName = "PremadeCheckpointPath")]
            public string PremadeCheckpointPath = "";

        }

    }
}
