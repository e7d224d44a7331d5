using System;
using Garvevik.Types;
using ProtoBuf;
using ServiceStack.ServiceHost;

namespace Garvevik.WebServiceModel
{
    /// <summary>
    /// POST: open a file upload session. Files then go by FTP to ftp://device/failsafe/; the
    /// session is closed with EndFileUpload.
    /// </summary>
    [ProtoContract]
    public class BeginFileUpload : IReturn<BeginFileUploadResponse>
    {
    }

    [ProtoContract]
    public class BeginFileUploadResponse
    {
        public BeginFileUploadResponse()
        {
            Results = new ResultCollection();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public string SessionKey { get; set; }
    }

    /// <summary>
    /// POST: close the upload session opened by BeginFileUpload; the device takes in the files
    /// that arrived.
    /// </summary>
    [ProtoContract]
    public class EndFileUpload : IReturn<EndFileUploadResponse>
    {
        [ProtoMember(1)]
        public string SessionKey { get; set; }
    }

    [ProtoContract]
    public class EndFileUploadResponse
    {
        public EndFileUploadResponse()
        {
            Results = new ResultCollection();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }
    }

    /// <summary>
    /// DELETE: remove one fail-safe file.
    /// </summary>
    [ProtoContract]
    public class DeleteFile : IReturn<DeleteFileResponse>
    {
        [ProtoMember(1)]
        public string FileName { get; set; }
    }

    [ProtoContract]
    public class DeleteFileResponse
    {
        public DeleteFileResponse()
        {
            Results = new ResultCollection();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }
    }

    /// <summary>
    /// DELETE: remove every fail-safe file.
    /// </summary>
    [ProtoContract]
    public class DeleteFiles : IReturn<DeleteFilesResponse>
    {
    }

    [ProtoContract]
    public class DeleteFilesResponse
    {
        public DeleteFilesResponse()
        {
            Results = new ResultCollection();
        }

        [ProtoMember(1)]
        public ResultCollection Results { get; set; }

        [ProtoMember(2)]
        public ContextData ContextData { get; set; }
    }
}
