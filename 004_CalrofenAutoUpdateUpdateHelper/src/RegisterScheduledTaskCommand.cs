/*
 * Registers a per-user Task Scheduler job that reruns the executing assembly with the update-check
 * argument. Execute builds a task definition with a logon trigger and a repeating daily trigger,
 * makes sure a company folder and a product folder exist, and clears old tasks from the product
 * folder. It then registers the definition under the given user name. It returns S_OK on success,
 * and any exception is logged and turned into E_FAIL.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Win32.TaskScheduler;
using NLog;
using Calrofen.AutoUpdate.Branding;
using Calrofen.AutoUpdate.UpdateHelper.Interop;
using Task = System.Threading.Tasks.Task;
using TimeSpan = System.TimeSpan;

// ReSharper disable once CheckNamespace
namespace Calrofen.AutoUpdate.UpdateHelper
{
    public class RegisterScheduledTaskCommand
    {
        /// <summary>
        /// Marked CanBeNull, so every call below goes through ?. and logging is skipped if the
        /// logger is null.
        /// </summary>
        [CanBeNull] private static readonly Logger Log = LogManager.GetLogger("RegisterScheduledTaskCommand");

        public async Task<int> Execute(IBranding branding, string username, string accountSid)
        {
            // The SID suffix makes the name unique per account, so several users can each keep a
            // task in the same folder; the deletion loop below relies on this shared prefix.
            string taskName = branding.ProductName + " Update - " + accountSid;
            string taskDescription = "Periodically checks for updates for " + branding.ProductName + " software.";
            string updateExe = Assembly.GetExecutingAssembly().Location;

            try
            {
                using (TaskService ts = new TaskService())
                {
                    TaskDefinition taskDefinition = ts.NewTask();
                    taskDefinition.RegistrationInfo.Description = taskDescription;

                    // The first daily run is three minutes from now; the kind is reset to
                    // Unspecified so the value carries no Local or UTC marker when it is given to
                    // the trigger.
                    DateTime runTime = DateTime.Now.AddMinutes(3);
                    runTime = DateTime.SpecifyKind(runTime, DateTimeKind.Unspecified);

                    LogonTrigger loginTrigger = new LogonTrigger
                    {
                        UserId = username,
                        Delay = TimeSpan.FromMinutes(5),
                        Enabled = true
                    };

                    // Fires once a day at runTime, plus up to one minute of random delay, then
                    // repeats every 3 hours within a 7-hour window: starting at 09:00 it runs at
                    // 09:00, 12:00 and 15:00, since 18:00 falls past the 16:00 end.
                    DailyTrigger dailyTrigger = new DailyTrigger(1)
                    {
                        DaysInterval = 1,
                        StartBoundary = runTime,
                        RandomDelay = TimeSpan.FromMinutes(1),
                        Repetition = new RepetitionPattern(TimeSpan.FromHours(3), TimeSpan.FromHours(7), false),
                        Enabled = true
                    };

                    taskDefinition.Triggers.Add(loginTrigger);
                    taskDefinition.Triggers.Add(dailyTrigger);

                    // Create an action that will launch app when the trigger will fire
                    ExecAction action = new ExecAction(updateExe, "update-check", null);
                    taskDefinition.Actions.Add(action);

                    // A check that runs longer than an hour is stopped; StartWhenAvailable lets a
                    // start missed while the machine was off run as soon as possible.
                    taskDefinition.Settings.ExecutionTimeLimit = TimeSpan.FromMinutes(60);
                    taskDefinition.Settings.StartWhenAvailable = true;

                    taskDefinition.Settings.RunOnlyIfNetworkAvailable = true;
                    taskDefinition.Settings.StopIfGoingOnBatteries = false;

                    taskDefinition.Settings.IdleSettings.StopOnIdleEnd = false;
                    taskDefinition.Settings.Enabled = true;

                    Log?.Trace("Task details:");
                    Log?.Trace("  Task Name: " + taskName);
                    Log?.Trace("  User: " + username);

                    Log?.Info("Creating company folder named '" + branding.CompanyShortName + "'");
                    // With exceptionOnExists set to false, an existing folder is returned instead
                    // of throwing, so repeated registrations reuse the same folders.
                    TaskFolder companyFolder = ts.RootFolder.CreateFolder(branding.CompanyShortName, null, false);

                    Log?.Info("Creating product folder named '" + branding.UpdateScheduledTaskFolderName + "'");
                    TaskFolder productFolder = companyFolder.CreateFolder(branding.UpdateScheduledTaskFolderName, null, false);

                    Log?.Info("Checking for old existing scheduled tasks...");

                    // Every task in the folder is deleted but other users' update tasks, which carry
                    // their own SID; a failed delete is logged and the rest continue.
                    if (productFolder.Tasks.Count > 0)
                    {
                        Log?.Info($"Product folder already contains {productFolder.Tasks.Count} scheduled tasks. Deleting old tasks...");

                        foreach (Microsoft.Win32.TaskScheduler.Task task in productFolder.EnumerateTasks())
                        {
                            // The current user's own task matches taskName and is deleted too, as
                            // is any task without the update prefix; the registration below then
                            // recreates the user's task.
                            if (task.Name != taskName && task.Name.StartsWith(branding.ProductName + " Update - ", StringComparison.Ordinal))
                            {
                                continue;
                            }

                            try
                            {
                                productFolder.DeleteTask(task.Name, false);
                                Log?.Info($"Task '{task.Name}' was deleted.");
                            }
                            catch (Exception ex)
                            {
                                Log?.Error(ex, $"Failed to delete task '{task.Name}'.");
                            }
                        }
                    }

                    // The task is registered for username with no password and an interactive
                    // token, so it runs only while that user is logged on.
                    Log?.Info("Registering Auto Update in Task Scheduler...");

                    // Register the task in the common AutoUpdate folder
                    productFolder.RegisterTaskDefinition(taskName, taskDefinition, TaskCreation.CreateOrUpdate, username,
                        null, TaskLogonType.InteractiveToken, null);

                    Log?.Info("Task was successfully registered.");
                    // Nothing is really awaited here; 0 tells the caller that registration
                    // succeeded.
                    return await Task.FromResult(Hresult.S_OK);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including folder creation or registration, ends here and yields
                // E_FAIL; tasks already deleted in the loop stay deleted.
                Log?.Error(ex, $"Failed to register Auto Update task for user '{username}'.");
                return Hresult.E_FAIL;
            }
        }
    }
}
