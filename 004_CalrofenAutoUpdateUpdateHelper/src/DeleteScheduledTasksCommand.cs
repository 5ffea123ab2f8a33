/*
 * Removes the product's scheduled update tasks from Windows Task Scheduler. It finds the company
 * folder under the root by the branding's short name, then finds the update folder inside it. It
 * deletes each task in that folder one at a time, then deletes the folder itself, and finally
 * removes the company folder if it has no subfolders left. A failure on one task is logged and
 * skipped, and any other exception ends the run with E_FAIL. Otherwise the method returns S_OK,
 * including when neither folder exists.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Win32.TaskScheduler;
using NLog;
using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.UpdateHelper.Interop;

namespace Calrofen.AutoUpdate.UpdateHelper
{
  public class DeleteScheduledTasksCommand
  {
    private static readonly Logger Log = LogManager.GetLogger(nameof(DeleteScheduledTasksCommand));

    public async Task<int> Execute(IBranding branding)
    {
      try
      {
        using (var ts = new TaskService())
        {
          // Within our Company folder is one or more folders containing the tasks.
          // We'll search for our product autoupdate folder and iterate its container.
          var companyFolder = ts.RootFolder.EnumerateFolders(f => f.Name == branding.CompanyShortName).FirstOrDefault();
          if (companyFolder != null)
          {
            var updateFolder = companyFolder.EnumerateFolders(f => f.Name == branding.UpdateScheduledTaskFolderName).FirstOrDefault();
            if (updateFolder != null)
            {
              // Delete all tasks in our folder
              foreach (var task in updateFolder.EnumerateTasks(null, false))
              {
                try
                {
                  // Each delete has its own catch so the remaining tasks are still tried; the
                  // folder delete that follows is outside this catch, so its failure reaches the
                  // outer handler.
                  updateFolder.DeleteTask(task.Name, false);
                  Log.Info($"Task '{task.Name}' was deleted.");
                }
                catch (Exception e)
                {
                  Log.Error(e, $"Failed to delete task '{task.Name}'.");
                }
              }

              // delete our update folder
              companyFolder.DeleteFolder(updateFolder.Name, true);
              Log.Info($"Task folder '{updateFolder.Name}' was deleted.");
            }

            // Delete our company folder if empty
            var anySubFolders = companyFolder.EnumerateFolders(null).Any();
            if (!anySubFolders)
            {
              // Also reached when no update folder was found, so an empty company folder is
              // removed in either case.
              ts.RootFolder.DeleteFolder(companyFolder.Name, true);
              Log.Info($"Task folder '{companyFolder.Name}' was deleted.");
            }
          }

          Log.Info($"Tasks were successfully deleted.");
          return await System.Threading.Tasks.Task.FromResult(Hresult.S_OK);
        }
      }
      catch (Exception e)
      {
        Log.Error(e, $"Failed to delete update tasks for product '{branding.ProductName}'.");
        return Hresult.E_FAIL;
      }
    }
  }
}
