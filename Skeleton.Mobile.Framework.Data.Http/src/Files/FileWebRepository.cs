/*
 * Downloads a file over HTTP and saves it under the local folder given at construction.
 * DownloadFile checks the URL, fetches the bytes through GetFileFromUrl, builds the target path
 * with GetPath and writes it through the device's internal file manager. GetFileFromUrl holds the
 * shared client from HttpClientStorage for its whole attempt loop, so concurrent downloads run one
 * at a time, and it retries once when an attempt throws. The remaining helpers derive local file
 * names from URLs.
 */
namespace Skeleton.Mobile.Framework.Data.Http.Files
{
  using System;
  using System.IO;
  using System.Net;
  using System.Net.Http;
  using System.Security;
  using System.Threading;
  using System.Threading.Tasks;
  using Skeleton.Mobile.Framework.Data.Http.Tools;
  using Skeleton.Mobile.Framework.Data.Models.Exceptions;
  using Skeleton.Mobile.Framework.Device;
  using Skeleton.Mobile.Framework.Device.Exceptions;
  using Skeleton.Mobile.Framework.Device.Files;
  using Skeleton.Mobile.Framework.Error.Log;

  public class FileWebRepository
  {
    /// <summary>
    /// Milliseconds; GetFileFromUrl divides by 1000, so the default asks for a 15-second client
    /// timeout, and values under 1000 become 0, which keeps the current client's timeout or gives
    /// 20 seconds to a newly created one.
    /// </summary>
    private const int TimeOut = 15000;

    // times to try download
    private const int MaxTry = 2;

    // path to local storage root folder with  folder name from sconstructor
    private string folder;

    // set root local folder location in constructor
    public FileWebRepository(string targetFolder)
    {
      // set folder name where file stores
      this.folder = targetFolder;
    }

    public async Task<string> DownloadFile(string url, string newFileName, CancellationToken cancellationToken, int timeout = TimeOut)
    {
      // An empty or malformed URL returns an empty string without any request; exceptions from
      // GetFileFromUrl are not caught here and reach the caller.
      if (!string.IsNullOrEmpty(url) && Uri.IsWellFormedUriString(url, UriKind.RelativeOrAbsolute))
      {
        // get file from url
        byte[] data = await this.GetFileFromUrl(url, cancellationToken, timeout);

        // Null means the server answered with a non-success code that is not mapped to an
        // exception, so nothing is written.
        if (data != null)
        {
          // create path
          string targetPath = this.GetPath(newFileName);

          // save retrieved file to storage
          await this.SaveFile(targetPath, data);
          return targetPath;
        }
        else
        {
          return string.Empty;
        }
      }
      else
      {
        return string.Empty;
      }
    }

    public string GetPath(string fileName)
    {
      // A null fileName makes Path.Combine throw, and a rooted fileName replaces the folder
      // entirely.
      return Path.Combine(this.folder, fileName);
    }

    [Obsolete("Method is obsolete, because its name is misledaing, use method GetFileFromUrl() instead")]
    public async Task<byte[]> DownloadFileToStorage(string url, CancellationToken cancellationToken, int timeoutMiliseconds = TimeOut)
    {
      return await this.GetFileFromUrl(url, cancellationToken, timeoutMiliseconds);
    }

    public async Task<byte[]> GetFileFromUrl(string url, CancellationToken cancellationToken, int timeoutMiliseconds = TimeOut)
    {
      // get data
      byte[] result = null;

      // try x times
      int tryNumber = 0;

      // catch all exceptions through several attempts
      Exception exception = null;

      // GetSafetyHttpClient ensures that execution will be sequential
      using (SafetyHttpClient safetyHttpClient = await HttpClientStorage.GetSafetyHttpClient(timeoutMiliseconds / 1000))
      {
        await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, $"URL - {url}", "FileWebRepository.GetFileFromUrl", "Downloading File");

        // Repeats only while the last attempt threw and fewer than MaxTry attempts were made, so
        // there are at most two requests; any exception, including a cancellation, triggers the
        // second attempt.
        do
        {
          try
          {
            tryNumber++;
            // Cleared so that a failed first attempt followed by a clean second one is not
            // rethrown.
            exception = null;
            HttpResponseMessage httpResponse = await safetyHttpClient.Client.GetAsync(url, cancellationToken);

            // read response
            if (httpResponse.IsSuccessStatusCode)
            {
              result = await httpResponse.Content?.ReadAsByteArrayAsync();
            }
            else
            {
              await ErrorLog.Instance.AddRecord(ErrorTypes.Exception, await httpResponse.Content.ReadAsStringAsync(), "FileWebRepository.GetFileFromUrl httpResponse.IsSuccessStatusCode = false");
              // read response as string to throw proper exception
              var data = await httpResponse.Content?.ReadAsStringAsync();

              // Forbidden, Unauthorized, BadRequest, ServiceUnavailable and InternalServerError
              // become typed exceptions carrying the response body; other non-success codes leave
              // result null and end the loop without a retry.
              if (httpResponse.StatusCode == HttpStatusCode.Forbidden
               || httpResponse.StatusCode == HttpStatusCode.Unauthorized)
              {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Verification failed");
                throw new VerificationException(httpResponse.ReasonPhrase + " \r\n " + data);
              }

              if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
              {
                throw new NetworkConnectionError("Bad Request - " + data, httpResponse.StatusCode);
              }

              if (httpResponse.StatusCode == HttpStatusCode.ServiceUnavailable)
              {
                throw new ServiceUnavailableException(data);
              }

              if (httpResponse.StatusCode == HttpStatusCode.InternalServerError)
              {
                throw new InternalServerErrorException(data);
              }
            }
          }
          catch (Exception e)
          {
            exception = e;
            // Keeps a caught failure paired with a null result.
            result = null;
          }
        }
        while (exception != null && tryNumber < MaxTry);
      }

      if (result != null)
      {
        await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, $"URL - {url}", "FileWebRepository.GetFileFromUrl", "File downloaded");
      }
      else
      {
        await ErrorLog.Instance.AddRecord(ErrorTypes.Error, $"URL - {url}", "FileWebRepository.GetFileFromUrl", "File NOT downloaded");
      }

      // The last caught exception is rethrown only after the using block has released the client
      // lock and the failure has been logged.
      if (exception != null)
      {
        throw exception;
      }

      return result;
    }

    private async Task SaveFile(string path, byte[] data)
    {
      // The directory is created before writing so that a missing folder does not make the write
      // fail.
      AbsInternalFileManager fileManager = Device.Instance.GetInternalFileManager(path);
      
      await ErrorLog.Instance.AddRecord(ErrorTypes.Debug, $"Path - {fileManager.AbsolutePath}", "FileWebRepository.SaveFile", "Saving File");

      // ensure directory exists
      fileManager.CreateDirectory();

      // Write image data to path & close stream
      await fileManager.CreateAndWriteBytes(data);
    }

    ////------------------------------------------------------------------------------
    //// File name manipulation
    ////------------------------------------------------------------------------------

    public string GetImageName(int ID, string url)
    {
      // Example: ID 7 with a URL ending in pic.jpeg gives 7.jpg.
      if (!string.IsNullOrEmpty(url))
      {
        string fileExtension = this.GetImageExtension(url);

        return $"{ID}.{fileExtension}";
      }

      return string.Empty;
    }

    public string GetImageExtension(string url)
    {
      if (!string.IsNullOrEmpty(url))
      {
        string fileExtension = System.IO.Path.GetExtension(url);

        // Worked example: pic.png yields .png with its dot kept, while pic.jpeg or pic.PNG yields
        // jpg, since the check is case-sensitive.
        if (!fileExtension.Contains("gif") && !fileExtension.Contains("png"))
        {
          fileExtension = "jpg";
        }

        return fileExtension;
      }

      return string.Empty;
    }

    public string GetFileName(string url, string extension = "jpg")
    {
      if (!string.IsNullOrEmpty(url))
      {
        //// Search string that contains "ID=" inside
        int index = url.IndexOf("ID=");

        // true index of id patern
        index += 3;

        // get string from "ID=xxx" to end
        string fileName = url.Substring(index).ToString();

        return $"{fileName}.{extension}";
      }

      return string.Empty;
    }
  }
}
