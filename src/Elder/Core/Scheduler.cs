using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Elder.Core {
  /// <summary>
  /// Represents a game task scheduler for scheduling tasks.
  /// </summary>
  public class Scheduler : IDisposable {

    #region Nested Class/Delegate

    /// <summary>
    /// Represents an action that can be scheduled.
    /// </summary>
    public class Action {

      #region Properties

      /// <summary>
      /// Gets or sets the Delegate that gets called when the intervals is up.
      /// </summary>
      public ActionCallback Callback { get; set; }

      /// <summary>
      /// Gets the name of the object that scheduled the action. Generally this is the type name or instance Name property.
      /// </summary>
      public string Owner { get; } = string.Empty;

      /// <summary>
      /// Gets or sets the amont of time before the callback gets called. This value decreases automatically per tick.
      /// </summary>
      public double Time { get; set; }

      #endregion

      /// <summary>
      /// Initializes a new instance of the <see cref="Action"/> class with the specified parameters.
      /// </summary>
      /// <param name="callback">The actual action to perform.</param>
      /// <param name="owner">The owner of the tick.</param>
      /// <param name="time">The time in milliseconds.</param>
      public Action (ActionCallback callback, string owner, double time) {

        // Set properties

        Callback = callback;
        Owner = owner;
        Time = time;
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="Action"/> class with the specified parameters.
      /// </summary>
      /// <param name="callback">The actual action to perform.</param>
      /// <param name="owner">The owner of the tick.</param>
      /// <param name="time">The time in milliseconds.</param>
      public Action (ActionCallback callback, string owner, TimeSpan time) {

        // Set properties

        Callback = callback;
        Owner = owner;
        Time = time.TotalMilliseconds;
      }
    }

    /// <summary>
    /// Represents an action to perform.
    /// </summary>
    public delegate void ActionCallback ( );

    #endregion

    #region Fields

    /// <summary>
    /// The list of actions.
    /// </summary>
    private List<Action> Actions;

    /// <summary>
    /// The list of indexes.
    /// </summary>
    private List<int> Indexes;

    [NonSerialized]    
    private bool disposed;

    #endregion

    /// <summary>
    /// Adds the specified <paramref name="action"/> to the scheduler.
    /// </summary>
    /// <param name="action">The action to schedule.</param>
    public void Add (Action action) {

      // Check

      if (action == null) throw new ArgumentNullException( nameof( action ) );

      // The argument name reported is "Callback", since nameof keeps only the last identifier.
      if (action.Callback == null) throw new ArgumentNullException( nameof( action.Callback ) );

      // A zero or negative delay runs the callback at once on the caller's thread and the action
      // is never stored.
      if (action.Time <= 0d) {
        action.Callback( );
        return;
      }

      // Stored as given, so the caller still holds the instance and changes to its Time or
      // Callback take effect.
      Actions.Add( action );
    }

    /// <summary>
    /// Adds an <see cref="Action"/> with the specified parameters.
    /// </summary>   
    /// <param name="callback">The actual action to perform.</param>
    /// <param name="owner">The owner of the tick.</param>
    /// <param name="time">The time in milliseconds.</param>
    public void Add (ActionCallback callback, string owner, double time) {

      // Check 

      if (callback == null) throw new ArgumentNullException( nameof( callback ) );

      if (time <= 0d) {
        callback( );
        return;
      }

      Actions.Add( new Action( callback, owner, time ) );
    }

    /// <summary>
    /// Adds an <see cref="Action"/> with the specified parameters.
    /// </summary>
    /// <param name="callback">The actual action to perform.</param>
    /// <param name="owner">The owner of the tick.</param>
    /// <param name="time">The time in milliseconds.</param>
    public void Add (ActionCallback callback, string owner, TimeSpan time) {

      // Check 

      if (callback == null) throw new ArgumentNullException( nameof( callback ) );

      // Only exactly zero runs at once here; a negative TimeSpan is stored and then fires on the
      // next Update.
      if (time == TimeSpan.Zero) {
        callback( );
        return;
      }

      Actions.Add( new Action( callback, owner, time ) );
    }

    /// <summary>
    /// Clears the scheduler.
    /// </summary>
    public void Clear ( ) {

      // Clear both

      Actions.Clear( );
      // Indexes is only scratch space between the collect and remove passes; clearing it here
      // keeps a leftover from an interrupted pass from removing the wrong actions.
      Indexes.Clear( );
    }

    /// <summary>
    /// Clears the tasks from the task scheduler with the specified owner.
    /// </summary>
    /// <param name="owner">The owner to remove from the task scheduler.</param>
    public void Clear (string owner) {

      // Scan from top to bottom

      for (int i = 0 ; i < Actions.Count ; i++) {
        // Ordinal string equality; a null owner matches only actions whose owner is null.
        if (Actions[i].Owner == owner) {
          Indexes.Add( i );
        }
      }

      // NOW we remove

      for (int i = Indexes.Count - 1 ; i >= 0 ; i--) {
        // Remove takes the object, not the position, so it deletes the first reference-equal
        // entry; the same Action added twice may lose a different copy.
        Actions.Remove( Actions[Indexes[i]] ); // Remove
      }

      // Clear the list for later use

      Indexes.Clear( );
    }

    /// <summary>
    /// Updates the Task Scheduler and decreses all the <see cref="Action"/>s and invokes handlers.
    /// </summary>
    /// <param name="time">The gametime for this update.</param>
    public void Update (GameTime time) {

      // Do the decreasing and collect the actions that are due
      // NOTE: Do not remove anything from the list directly in this loop!

      double time_decr = time.ElapsedGameTime.TotalMilliseconds;

      // Time left is in milliseconds and drops by elapsed game time, so an action with 50 ms left
      // on a 16.7 ms tick fires on the third Update, at about -0.1.
      for (int i = 0 ; i < Actions.Count ; i++) {

        // Decrease
        Actions[i].Time = Actions[i].Time - time_decr;

        if (Actions[i].Time <= 0d) {
          // Indexes are collected in ascending order, so the reverse loop below removes higher
          // positions first and the lower ones stay valid.
          Indexes.Add( i );
        }
      }

      // The due actions, taken while the indexes still point at them

      Action[] due = Indexes.Select( i => Actions[i] ).ToArray( );

      // Now we remove from the actions

      for (int i = Indexes.Count - 1 ; i >= 0 ; i--) {

        // Remove
        Actions.Remove( Actions[Indexes[i]] );
      }

      // And also clear these

      Indexes.Clear( );

      // The callbacks run last, so one that adds or clears actions cannot shift the indexes
      // above, and an action it adds waits for the next Update.

      foreach (Action action in due) {
        action.Callback( );
      }
    }

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="Scheduler"/> class.
    /// </summary>
    public Scheduler ( ) {

      // We are not disposed
      disposed = false;

      // Both lists must exist before any Add, Clear or Update; they are nulled again in Disposing.
      Actions = new List<Action>( );
      Indexes = new List<int>( );
    }
    #endregion

    #region IDisposable Support

    /// <summary>
    /// Gets a value indicating whether this instance was disposed.
    /// </summary>
    public bool IsDisposed => disposed;

    /// <summary>
    /// Disposes an instance of the <see cref="Scheduler"/> class.
    /// </summary>
    public void Dispose ( ) {

      // Release
      if (!disposed) {
        // Runs Disposing once; later calls only repeat the finalizer suppression.
        disposed = Disposing( );
      }

      GC.SuppressFinalize( this );
    }

    protected virtual bool Disposing () {

      // Clear all resources

      Actions = null;
      // After dispose, every method that touches these lists throws a null reference.
      Indexes = null;

      return true;
    }
    #endregion
  }
}
