/*
 * Runs a Revit transaction on VMREVIT.Document from construction until Commit, Abort or Dispose,
 * optionally pausing VMMonitor meanwhile and owning an optional progress window; Dispose restores
 * the monitor, closes the window and rolls back work still started.
 */
namespace WELVANOR;

using System;
using Autodesk.Revit.DB;

public class VMTransaction : IDisposable
 {
  public readonly Transaction T;

  private readonly bool DisableMepElementUpdater;

  private ProgressWindow ProgressWindow;

  public VMTransaction(string Name, bool NewDisableMepElementUpdater = false)
   {
    DisableMepElementUpdater = NewDisableMepElementUpdater;
    if (DisableMepElementUpdater == true)
     VMMonitor.Disable();
    T = new Transaction(VMREVIT.Document, Name);
    T.Start();
   }

  public void Commit()
   {
    VMREVIT.Document.Regenerate();
    T.Commit();
    Dispose();
   }

  public void Dispose()
   {
    if (T is not null)
     if (T.IsValidObject == true)
      {
       if (DisableMepElementUpdater == true)
        VMMonitor.Enable();
       if (ProgressWindow is not null)
        ProgressWindow.Close();
       // After Commit the status is no longer Started, so only an aborted or abandoned transaction
       // rolls back here.
       if (T.GetStatus() == TransactionStatus.Started)
        T.RollBack();
       T.Dispose();
      }
   }

  public void Abort()
   {
    Dispose();
   }

  public void StartProgressWindow(string Text, double Maximum, double Minimum = 1)
   {
    // With the default Minimum of 1, a Maximum of 0 opens no window; an existing window is reset
    // instead of recreated.
    if (Maximum >= Minimum)
     if (ProgressWindow is null)
      ProgressWindow = new ProgressWindow(Text, Maximum);
     else
      ProgressWindow.Reset(Text, Maximum);
   }

  public void SetProgressText(string Text)
   {
    if (ProgressWindow is not null)
     ProgressWindow.SetText(Text);
   }

  public void Progress()
   {
    if (ProgressWindow is not null)
     ProgressWindow.Progress();
   }
 }
