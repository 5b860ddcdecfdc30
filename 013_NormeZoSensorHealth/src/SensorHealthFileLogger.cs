/*
 * Collects requests from any thread and has one background task append them to a per-day log file
 * in year and month folders. Log serializes each request to single-line JSON, queues it and
 * signals an event. ProcessLogs wakes on that signal or every 10 seconds, takes a named mutex so
 * that processes opening the same name write one at a time, and empties the queue into the file.
 * Dispose sets the stop flag, wakes the loop, waits briefly for it, then releases the event.
 */
namespace NormeZo.SensorHealth
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Threading;
    using Newtonsoft.Json;
    using System.Linq;
    using NormeZo.DataContract;
    using System.Diagnostics;
    using System.Threading.Tasks;

    public class SensorHealthFileLogger : ISensorHealthLogger, IDisposable
    {
        private Task processingTask;
        /// <summary>
        /// Read by the background loop, which ends once this is true and the queue is empty, or on
        /// a write failure after it is set.
        /// </summary>
        private bool stopProcessing;

        private bool disposedValue;

        /// <summary>
        /// Holds one JSON line per request, so Log can run on many threads while the task empties
        /// it.
        /// </summary>
        private ConcurrentQueue<string> loggedRequests = new ConcurrentQueue<string>();
        /// <summary>
        /// Auto-reset, so several Log calls before the task wakes cause a single wakeup; that
        /// suffices because one pass writes every queued entry.
        /// </summary>
        private AutoResetEvent triggerProcessor = new AutoResetEvent(false);

        /// <summary>
        /// Without a location, the folder is a fixed path under the common application data folder
        /// ending in Sensors and Health. The folder is created if missing, and the writer task
        /// starts before the constructor returns.
        /// </summary>
        public SensorHealthFileLogger( string location = null )
        {
            if( location == null )
            {
                CurrentDirectory = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ) , "Jalrotra Jallador");

                CurrentDirectory = Path.Combine( CurrentDirectory , "Sensors" );

                CurrentDirectory = Path.Combine( CurrentDirectory , "Health" );
            }
            else
            {
                CurrentDirectory = location;
            }

            if( !Directory.Exists( CurrentDirectory ) )
            {
                Directory.CreateDirectory( CurrentDirectory );
            }

            // LongRunning lets the scheduler give this lifelong loop its own thread instead of
            // holding a pool thread.
            processingTask = new Task( ProcessLogs , CancellationToken.None , TaskCreationOptions.LongRunning );

            processingTask.Start( TaskScheduler.Default );
        }

        public string CurrentDirectory { get; protected set; }

        public void Log( IRequest request )
        {
            loggedRequests.Enqueue( request.SerializeJSON( Formatting.None ) );

            // After Dispose the event is null and this call is skipped.
            triggerProcessor?.Set();
        }

        private void ProcessLogs()
        {
            // After a stop, entries still queued are written before the loop ends.
            while( !stopProcessing || loggedRequests.Count > 0 )
            {
                if( loggedRequests.Count > 0 )
                {
                    try
                    {
                        using( Mutex mutex = new Mutex( false , @"FennoRen - HealthLogging.Mutex" ) )
                        {
                            try
                            {
                                string nextEntry;
                                loggedRequests.TryPeek( out nextEntry );
                                Trace.WriteLine( $"Queue Size: {loggedRequests.Count} : {nextEntry}" );

                                // An AbandonedMutexException still hands ownership to this thread,
                                // so the write below goes ahead.
                                mutex.WaitOne();
                            }
                            catch( AbandonedMutexException )
                            {
                            }

                            try
                            {
                                // The name follows the local date as year.month.day with the hlog
                                // extension, so one file collects a whole day.
                                string fileName = $"{DateTime.Now.Date:yyyy.MM.dd}.hlog";

                                fileName = Path.GetInvalidFileNameChars().Aggregate( fileName , ( current , c ) => current.Replace( c.ToString() , "_" ) );

                                // The file ends up in CurrentDirectory, then a four-digit year
                                // folder, then a two-digit month folder.
                                var yearFolder = Path.Combine( CurrentDirectory , $"{DateTime.Now:yyyy}" );
                                var monthFolder = Path.Combine( yearFolder , $"{DateTime.Now:MM}" );

                                if( !Directory.Exists( monthFolder ) )
                                {
                                    Directory.CreateDirectory( monthFolder );
                                }

                                fileName = Path.Combine( monthFolder , fileName );

                                string item;

                                // AppendText creates the file if needed and keeps earlier lines;
                                // the loop also writes entries queued while it runs.
                                using( var writer = File.AppendText( fileName ) )
                                {
                                    while( loggedRequests.TryDequeue( out item ) )
                                    {
                                        writer.WriteLine( item );
                                    }
                                    writer.Flush();
                                    writer.Close();
                                }

                            }
                            finally
                            {
                                // Released in finally so other processes are not blocked when the
                                // write throws.
                                mutex.ReleaseMutex();
                            }
                        }

                    }
                    catch( Exception ex )
                    {
                        // Items not yet dequeued stay queued and are retried on the next Log call
                        // or after 10 seconds; once stopped, they are dropped.
                        Trace.WriteLine( ex );
                        Console.WriteLine( ex );
                        if( stopProcessing )
                        {
                            break;
                        }
                        // Pauses up to 10 seconds, or until the next Log signal, before retrying.
                        triggerProcessor?.WaitOne( 10000 );
                    }
                }
                else
                {
                    // With nothing queued, sleeps until Log signals or 10 seconds pass, then
                    // checks the stop flag again.
                    triggerProcessor?.WaitOne( 10000 );
                }
            }

        }

        #region IDisposable Support

        protected virtual void Dispose( bool disposing )
        {
            if( !disposedValue )
            {
                if( disposing )
                {
                    // dispose managed state (managed objects).
                    stopProcessing = true;

                    //! Force trigger to stop waiting
                    triggerProcessor.Set();

                    // Waits at most 400 ms, so Dispose can return while the task is still writing.
                    processingTask.Wait( 400 );

                    triggerProcessor.Dispose();
                    triggerProcessor = null;
                }

                disposedValue = true;
            }
        }

        /// <summary>
        /// Passes false, so the finalizer leaves the task and the event alone.
        /// </summary>
        ~SensorHealthFileLogger()
        {
            // Do not change this code. Put cleanup code in Dispose( bool disposing) above.
            Dispose( false );
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose( bool disposing) above.
            Dispose( true );
        }
        #endregion
    }
}
