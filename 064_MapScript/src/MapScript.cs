/*
 * Runs a timed match as a per-tick state machine: the constructor hooks OnTick to the map's tick,
 * and each tick moves the state field through setup, countdown, comparison of the two flag stands'
 * capture counts, optional overtime, and then a win or an exit. Each state check is a separate if,
 * so a state set early in a tick is handled by the later blocks in that same tick.
 */
namespace MapScript
{
  using System;
  using Engine.EntitySystem;
  using Engine.MathEx;
  using Engine.Renderer;
  using Engine.FileSystem;
  using Engine.SoundSystem;
  using Engine.UISystem;
  using GameCommon;
  using GameEntities;
  using MapSciptFunctions;

  /// <summary>
  /// The main class for scripting the map.
  /// </summary>
  [InitializableAttribute]
  class MapScript : MapSciptFunctions
  {
    States state = States.Start;

    /// <summary>
    /// Stays 0 when the AI difficulty name contains none of the three medal words, and the timer is
    /// then shown with 0.
    /// </summary>
    int missionTime = 0;
    /// <summary>
    /// Medal text that is handed to the result window on a win; it stays empty when no difficulty
    /// word matches.
    /// </summary>
    string medal = "";

    /// <summary>
    /// The States.
    /// </summary>
    enum States
    { 
      Start,
      Init,
      Time05_010,
      Time05_020,
      Time05_030,
      Time05_040,
      Time05_050,
      Time05_060,
      Time05_070,
      Time05_080,
      Time05_090,
      Idle,
    }

    /// <summary>
    /// Constructor of the script class.
    /// </summary>
    public MapScript()
    {
      // Without this subscription OnTick never runs and the state stays at Start.
      GameMap.Instance.Tick += new Engine.EntitySystem.Entity.TickDelegate( OnTick );
    }

    /// <summary>
    /// OnTick is called each gametick.
    /// </summary>
    /// <param name="tickingGameMap">The information about who is ticking.</param>
    private void OnTick( Engine.EntitySystem.Entity tickingGameMap )
    {
      if ( state == States.Start )
      {
        // Init dereferences AI.Intellect, so setup waits until both Player and AI exist.
        if ( ( Player != null ) && ( AI != null ) )
        {
          state = States.Init;
        }
      }

      if ( state == States.Init )
      {
        GameSpecific.ChallengeResultWindow.ShowStatistics( GameSpecific.ChallengeResultWindow.ShowStatisticsMode.ShowEverything );

        if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Bronze" ) )
        {
          medal = GameEntities.TextProvider.GetFromID( "Bronzemedal_Won" );
          missionTime = 600;
        }

        if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Silver" ) )
        {
          medal = GameEntities.TextProvider.GetFromID( "Silvermedal_Won" );
          missionTime = 600;
        }

        // The three checks are independent, so a name containing several words takes the last
        // match: Gold over Silver over Bronze.
        if ( ( (GameEntities.AI)AI.Intellect ).Difficulty.Name.Contains( "Gold" ) )
        {
          medal = GameEntities.TextProvider.GetFromID( "Goldmedal_Won" );
          missionTime = 600;
        }

        ShowTimerGUI( missionTime );
        state = States.Time05_020;
      }

      if ( state == States.Time05_020 )
      {
        // The task text box appears only once Timer has become positive after the timer GUI is
        // shown.
        if ( Timer > 0 )
        {
          MakeTextBox( TextProvider.GetFromID( "04_Time_Task_01" ), TextProvider.GetFromID( "WinningConditons_Headline" ) );
          state = States.Time05_030;
        }
      }

      if ( state == States.Time05_030 )
      {
        if ( Timer <= 0 )
        {
          HideTimerGUI();
          state = States.Time05_040;
        }
      }

      if ( state == States.Time05_040 )
      {
        // Exactly one of these comparisons holds, so a tie goes to overtime and any lead decides
        // at once.
        if ( PlayerFlag.FlagStand.Caps == AIFlag.FlagStand.Caps )
          state = States.Time05_050;

        if ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps )
          state = States.Time05_070;

        if ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps )
          state = States.Time05_080;
      }

      if ( state == States.Time05_050 )
      {
        PlaySound( "Sounds\\Overtime\\Overtime.ogg" );
        MakeTextBox( TextProvider.GetFromID( "04_Time_Task_02" ), TextProvider.GetFromID( "Overtime_Headline" ) );
        state = States.Time05_060;
      }

      if ( state == States.Time05_060 )
      {
        // In overtime, equal counts keep this state until either side leads.
        if ( AIFlag.FlagStand.Caps > PlayerFlag.FlagStand.Caps ) 
          state = States.Time05_070;

        if ( PlayerFlag.FlagStand.Caps > AIFlag.FlagStand.Caps )
          state = States.Time05_080;
      }

      if ( state == States.Time05_070 )
      {
        GameWorld.Instance.ExitMap();
        // Idle matches no block, so later ticks do nothing.
        state = States.Idle;
      }

      if ( state == States.Time05_080 )
      {
        GameSpecific.ChallengeResultWindow.SetCurrentMissionWon( medal );
        state = States.Idle;
      }
    }
  }
}
