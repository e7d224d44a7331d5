namespace ValtaNix.Core
{
    /// <summary>
    /// Identify the outcome of an operation; the names are also the keys of the UI's result texts
    /// ("ResultValue.name") and are mapped by name from the device's result values.
    /// </summary>
    public enum ResultValue
    {
        Success,
        Fail,
        FailInvalidArgument,
        FailDeviceNotFound,
        FailBadCredentials,
        FailWebService,
        FailSendTimeout,
        FailProtobufSerialization,
        FailHttpResponse,
        InvalidParameters,
        InternalNullData,
        OperationFailed,
        OperationTimedOut,
        RemotingFailed,
        OnlyPartialSuccess,
        UnableToApply,
        EncoderInputNotReady,
        FileResolutionMustBeMultipleOf16,
        InvalidOrCorruptVideo,
        PasswordInvalid,
        PasswordHasTooManyFailedAttempts,
        ErrorAccountInUse,
        UnknownHost,
        ServerNotSupported,
        ConnectFailed,
        SendFailed,
        SendTimeout,
        ReceiveFailed,
        RequestNotValid,
        ResponseNotValid
    }

    /// <summary>
    /// Identify the part of the system that produced a result
    /// </summary>
    public enum ResultSource
    {
        Unknown,
        Core,
        ControlService,
        WebService,
        FileTransfer,
        UpgradeProcessor,
        Device,
        Network,
        Resources,
        StagingFileSystem,
        HttpServer,
        HttpWriteResource,
        LowLevelApi,
        FailsafeFileTransfer,
        StartStop,
        Stop,
        Encoder_Rs232,
        ApplyPass1,
        ApplyPass1ValidationError,
        ApplyPass2PreReboot,
        ApplyPass2PostReboot
    }

    /// <summary>
    /// Identify the error code returned by the device's low level interface; Success must stay
    /// zero since LowLevelResult tests the code against 0.
    /// </summary>
    public enum LowLevelErrorCode
    {
        Success = 0,
        UPDATE_IN_PROGRESS,
        Rs232WaitForDecoderTargetReadyStateFailure
    }
}
