// Stands in for Windows PowerShell's engine (System.Management.Automation): error records and the
// exceptions that carry them.
namespace System.Management.Automation
{
  using System;

  public enum ErrorCategory
  {
    NotSpecified = 0,
    OpenError = 1,
    CloseError = 2,
    DeviceError = 3,
    DeadlockDetected = 4,
    InvalidArgument = 5,
    InvalidData = 6,
    InvalidOperation = 7,
    InvalidResult = 8,
    InvalidType = 9,
    MetadataError = 10,
    NotImplemented = 11,
    NotInstalled = 12,
    ObjectNotFound = 13,
    OperationStopped = 14,
    OperationTimeout = 15,
    SyntaxError = 16,
    ParserError = 17,
    PermissionDenied = 18,
    ResourceBusy = 19,
    ResourceExists = 20,
    ResourceUnavailable = 21,
    ReadError = 22,
    WriteError = 23
  }

  public class ErrorRecord
  {
    private Exception exception;
    private string errorId;
    private ErrorCategory category;
    private object targetObject;
    private InvocationInfo invocationInfo;

    public ErrorRecord(Exception exception, string errorId, ErrorCategory errorCategory, object targetObject)
    {
      if (exception == null) throw new ArgumentNullException("exception");
      this.exception = exception;
      this.errorId = errorId ?? "";
      this.category = errorCategory;
      this.targetObject = targetObject;
    }

    public Exception Exception { get { return exception; } }

    internal string FullyQualifiedErrorId { get { return errorId; } }

    internal ErrorCategory Category { get { return category; } }

    internal object TargetObject { get { return targetObject; } }

    public InvocationInfo InvocationInfo { get { return invocationInfo; } }

    internal void SetInvocationInfo(InvocationInfo invocation)
    {
      if (invocationInfo == null) invocationInfo = invocation;
    }

    /// <summary>The text shown for the error: the exception's message.</summary>
    public override string ToString()
    {
      return exception.Message;
    }
  }

  /// <summary>An error that stops the running pipeline; it carries the error record.</summary>
  [Serializable]
  public class RuntimeException : Exception
  {
    [NonSerialized]
    private ErrorRecord errorRecord;

    public RuntimeException()
    {
    }

    public RuntimeException(string message) : base(message)
    {
    }

    public RuntimeException(string message, Exception innerException) : base(message, innerException)
    {
    }

    internal RuntimeException(ErrorRecord errorRecord) : base(errorRecord.Exception.Message, errorRecord.Exception)
    {
      this.errorRecord = errorRecord;
    }

    public virtual ErrorRecord ErrorRecord
    {
      get
      {
        if (errorRecord == null)
          errorRecord = new ErrorRecord(this, GetType().Name, ErrorCategory.NotSpecified, null);
        return errorRecord;
      }
    }
  }

  /// <summary>A command-line argument that does not fit any parameter of the cmdlet.</summary>
  [Serializable]
  public class ParameterBindingException : RuntimeException
  {
    private string parameterName;

    public ParameterBindingException()
    {
    }

    public ParameterBindingException(string message) : base(message)
    {
    }

    public ParameterBindingException(string message, Exception innerException) : base(message, innerException)
    {
    }

    internal ParameterBindingException(string message, string parameterName, Exception innerException)
      : base(message, innerException)
    {
      this.parameterName = parameterName;
    }

    public string ParameterName { get { return parameterName; } }
  }
}
