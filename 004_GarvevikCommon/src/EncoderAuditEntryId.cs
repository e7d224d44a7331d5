/*
 * Enumerates encoder audit entry kinds as fixed numbers: None is 0 and the seven kinds take
 * consecutive values from 2001 to 2007.
 */
namespace Garvevik.Common
{
    public enum EncoderAuditEntryId
    {
        None = 0,
        EncoderStateAuditEntry              = 2001,
        AudioCaptureParametersAuditEntry    = 2002,
        EncodingParametersAuditEntry        = 2003,
        VideoCaptureParametersAuditEntry    = 2004,
        EncodingStatisticsEntry             = 2005,
        PassThroughModeAuditEntry           = 2006,
        InputVideoModeAuditEntry            = 2007
    }
}
