/*
 * Posts a message as a form field to a report endpoint, blocks until the response body is read,
 * and logs that body.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;

using UnityEngine;

public static class ReportUploader {   

    public static void logReportSuccessOrFailure( string message ) {
        var client = new HttpClient();
        // The field's name carries the version string and a newline, and the message is its value.
        var values = new Dictionary<string, string> {
            { "Version: " + AppVersion.GetRevisionString() + "\nmessage", message },
        };
        
        var content = new FormUrlEncodedContent(values);
        
	var task = client.PostAsync("https://bugreports.example/foundry_feedback/logBugReport.php", content);

        task.Wait(); 
        
        var read_task = task.Result.Content.ReadAsStringAsync();
	read_task.Wait();
        
        Debug.Log("logBugReport.php result: " + read_task.Result);
    }
}
