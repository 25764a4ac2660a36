/*
 * Exception that carries an HTTP response code and optional message; ToString formats both into
 * one bracketed error string.
 */
using System;

public class HttpError : Exception
{
    string error;
    long responseCode;

    public HttpError(long responseCode)
    {
        this.responseCode = responseCode;
    }

    public HttpError(long responseCode, string error) : this(responseCode)
    {
        this.error = error;
    }

    public override string ToString()
    {
        return "Error[Code: " + responseCode + " Msg: " + error + "]";
    }
}
