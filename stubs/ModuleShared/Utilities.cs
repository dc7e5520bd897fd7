// Stand-in for the helpers of AMP's module API that the Space Engineers module calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Ionic.Zip;

namespace ModuleShared
{
    public static class Utilities
    {
        public static IEnumerable<T> EnumerableFrom<T>(params T[] items)
        {
            return items;
        }

        // Downloads url to targetPath over HttpClient's default handler (its proxy settings apply); false when it fails.
        public static async Task<bool> DownloadFileWithProgressAsync(string url, string targetPath, RunningTask task, bool trustAnyCertificate, string githubIdentifier)
        {
            var handler = new HttpClientHandler();
            if (trustAnyCertificate)
            {
                handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
            }
            try
            {
                using (var client = new HttpClient(handler))
                {
                    using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
                    {
                        response.EnsureSuccessStatusCode();
                        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(targetPath)));
                        using (var file = File.Create(targetPath))
                        {
                            await response.Content.CopyToAsync(file);
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static Task ExtractAllAsync(this ZipFile zip, string path, ExtractExistingFileAction action)
        {
            return Task.Run(() => zip.ExtractAll(path, action));
        }

        public static void InvokeSafe<T>(this EventHandler<T> handler, object sender, T args)
        {
            handler?.Invoke(sender, args);
        }
    }
}
