/*
 * Reads resources from the local file system for the storage; each method does its work
 * synchronously and wraps the result in an already completed task, and any exception is handed
 * back in a faulted task.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Garlarel.DataManagement
{
    public class DiskDataProvider : IDataProvider
    {
        public Task<bool> ExistsAsync(string path)
        {
            try
            {
                return Task.FromResult(File.Exists(path));
            }
            catch (Exception e)
            {
                return Task.FromException<bool>(e);
            }
        }

        public Task<long> GetSizeAsync(string path)
        {
            try
            {
                return Task.FromResult(new FileInfo(path).Length);
            }
            catch (Exception e)
            {
                return Task.FromException<long>(e);
            }
        }

        public Task<Stream> GetStreamAsync(string path)
        {
            try
            {
                // The caller owns the returned file stream and must dispose it, as the storage
                // does with its using blocks.
                return Task.FromResult<Stream>(File.OpenRead(path));
            }
            catch (Exception e)
            {
                return Task.FromException<Stream>(e);
            }
        }
    }
}
