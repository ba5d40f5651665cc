/*
 * Converts a WAVE file to an MP3 file with a designer-usable component. The two-argument
 * ConvertToMp3 derives an output path and calls the three-argument one, which calls convert and
 * then raises MP3ConvertionEnd with the result, or with the message of an exception that escaped.
 * convert opens the input as a WaveStream and stores its format, and a new encoder config built
 * from it, in m_WaveFormat and m_MP3Config. It then streams buffers through an Mp3Writer, raising
 * the start and progress events. The properties read and write those two fields, so they show the
 * most recent conversion and fall back to fixed defaults before the first one.
 */
using System;
using ZaldaRel;
using System.ComponentModel;
using g711audio;
using System.IO;
using DorvoRix;
using WaveLib;
using PeltaRel.Lame;
using PeltaRel.MMedia.Mp3;
using PeltaRel.MMedia;

namespace PeltaRel
{
    /// <summary>
    /// Makes MP3ConvertionEnd the event the designer offers first for this component.
    /// </summary>
    [DefaultEvent("MP3ConvertionEnd")]
    public class NorvivexMP3Converter : System.ComponentModel.Component
    {
        #region fild
        /// <summary>
        /// Encoder settings for the current conversion; null until convert first runs and replaced
        /// on each run, which also replaces any values set through the Mp3 Output properties.
        /// </summary>
        private BE_CONFIG m_MP3Config = null;
        /// <summary>
        /// Format of the last input file, taken from its WaveStream; null before any conversion.
        /// </summary>
        private WaveFormat m_WaveFormat = null;
        #endregion
        #region event
        /// <summary>
        /// Raised from convert once the output writer exists and before any data is read, with
        /// MP3StartEventType naming both files.
        /// </summary>
        public event EventHandler MP3CovertionStart;

        /// <summary>
        /// Raised after each buffer is written, with MP3ProgressEventType carrying the percentage
        /// of the input read so far.
        /// </summary>
        public event EventHandler MP3CovertionProgress;

        /// <summary>
        /// Raised by the three-argument ConvertToMp3 after every attempt, success or failure, with
        /// MP3EndEventType.
        /// </summary>
        public event EventHandler MP3ConvertionEnd;
        #endregion

        /// <summary>
        /// Disposes the components container if one exists; InitializeComponent assigns nothing, so
        /// components stays null and only the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }
        #endregion

        public NorvivexMP3Converter()
        {
            // This call is required by the Windows.Forms Component Designer.

            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container lets that container dispose this component along with its
        /// others.
        /// </summary>
        public NorvivexMP3Converter(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// 判断一个wave文件的format是否是mono
        /// </summary>
        public bool CheckFormatIsMono( string path,out string sError)
        {
            // Opens the file only to read its header format; the finally block closes the stream
            // on every path, including the early returns.
            WaveStream inStream = null;
            bool bflag=false;
            sError = "";
            try
            {
                inStream = new WaveStream(path);

                // A stereo or other multi-channel file returns false with sError still empty, so
                // callers tell a failure from a non-mono file by checking sError.
                if (inStream.Format.nChannels == 1)
                    return true;

                return false;
            }
            catch (Exception e)
            {
                sError = e.Message;

            }
            finally
            {
                if (inStream != null)
                    inStream.Close();
            }
            // Reached only after an exception, where bflag is still false.
            return bflag;
        }

        /// <summary>
        /// 注意:默认的方法调用来进行转,
        /// PCM转换成MP3
        /// 要求输入的pcm格式必须是mono，也就是说只能有一个声道，另外，仅限于16位
        /// </summary>
        /// <param name="inputpcm16file">输入的PCM文件</param>
        /// <param name="error">错误信息</param> 
        public string ConvertToMp3(string inputpcm16file,out string error)
        {
            error = "";

            // Same folder and base name with an .mp3 extension: rec/call.wav becomes rec/call.mp3.
            string outputmp3file = Path.Combine(Path.GetDirectoryName(inputpcm16file), Path.GetFileNameWithoutExtension(inputpcm16file) + ".mp3");

            // An empty string signals failure; the reason is in error.
            if (this.ConvertToMp3(inputpcm16file, outputmp3file, out error))
                return outputmp3file;
            else
                return "";
        }

        /// <summary>
        ///  
        /// PCM转换成MP3
        /// 要求输入的pcm格式必须是mono，也就是说只能有一个声道，另外，仅限于16位
        /// </summary>
        /// <param name="inputpcm16file">输入的PCM文件</param>
        /// <param name="outputmp3file">输出的Mp3文件</param> 
        public bool ConvertToMp3(string inputpcm16file, string outputmp3file, out string error)
        {
            error = "";
            try
            {

                // convert catches its own exceptions and reports them through error and a false
                // result. MP3ConvertionEnd tells of that result, and the catch below of exceptions
                // that escape it.
                bool bsucess = this.convert(inputpcm16file, outputmp3file, out error);
                // The event arguments carry both paths and the outcome, so one handler can report
                // each conversion.
                MP3EndEventType en = new MP3EndEventType();
                en.inputpcm16 = inputpcm16file;
                en.outputmp3 = outputmp3file;
                en.error = error;
                en.bsucess = bsucess;
                // Skipped when no handler is attached.
                if (this.MP3ConvertionEnd != null)
                    this.MP3ConvertionEnd(this, en);
                return bsucess;
            }
               
            catch (Exception  e)
            {
                // Exceptions escaping convert still raise MP3ConvertionEnd, with bsucess false and
                // the exception message as error.
                error = e.Message;
                MP3EndEventType en = new MP3EndEventType();
                en.inputpcm16 = inputpcm16file;
                en.outputmp3 = outputmp3file;
                en.error = error;
                en.bsucess = false;
                if (this.MP3ConvertionEnd != null)
                    this.MP3ConvertionEnd(this,en);
                return false;
            }
        }

        /// <summary>
        /// Streams the whole input file through the MP3 encoder and reports failure through error
        /// and a false result instead of throwing; nested try blocks separate failures opening the
        /// input, creating the output and encoding.
        /// </summary>
        internal bool convert(string pcm16input, string outfile,out string error)
        {
            error ="";

            WaveStream inStream = null;
            try
            {
               // A missing or unreadable input throws here and lands in the outermost catch.
               inStream = new WaveStream(pcm16input);
               // Replacing both fields here means the public properties now describe this input;
               // the encoder config is built from its format.
               m_WaveFormat = inStream.Format;
               m_MP3Config = new BE_CONFIG(m_WaveFormat, 8);
                 
                // The total input length is the denominator of the progress percentage.
                long nTotal = inStream.Length;
                try
                {
                    // FileMode.Create overwrites an existing output file.
                    System.IO.FileStream outFile = new System.IO.FileStream(outfile, System.IO.FileMode.Create);
                    Mp3Writer outStream;
                    try
                    {
                        outStream = new Mp3Writer(outFile, m_WaveFormat, m_MP3Config);
                    }
                    catch
                    {
                        // If the writer cannot be built, the output stream is closed before
                        // rethrowing so the file is not left open; the rethrow reaches the catch
                        // that sets error.
                        outFile.Close();
                        throw;
                    }

                    try
                    {
                        if (this.MP3CovertionStart != null)
                        {
                            MP3StartEventType st = new MP3StartEventType();
                            st.inputpcm16 = pcm16input;
                            st.outputmp3 = outfile;
                            this.MP3CovertionStart(this, st);
                        }
                        // Reads in blocks of the writer's OptimalBufferSize.
                        byte[] buff = new byte[outStream.OptimalBufferSize];
                        int nread = 0;
                        int total = 0;

                        // Read returns 0 at the end of the input, which ends the loop.
                        while ((nread = inStream.Read(buff, 0, buff.Length)) > 0)
                        {
                            // 写mp3文件
                            outStream.Write(buff, 0, nread);

                            total += nread;
                            if (this.MP3CovertionProgress != null)
                            {
                                MP3ProgressEventType pr = new MP3ProgressEventType();
                                pr.inputpcm16 = pcm16input;
                                // Computed in long so 100 * total cannot overflow int; 3000 bytes
                                // read of 12000 gives 25.
                                pr.progress = (ushort)(100L * total / nTotal);
                                this.MP3CovertionProgress(this, pr);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Encoding errors end the conversion with false; the finally block below
                        // still runs before the method returns.
                        error = e.Message;
                        return false;
                    }
                    finally
                    {
                        // Closes the writer, then the input, whether encoding finished or failed.
                        if (outStream != null)
                            outStream.Close();

                        if (inStream != null)
                        {
                            inStream.Close();

                        }
                    }

                }
                catch (Exception e)
                {
                    error = e.Message;
                    return false;
                }
                finally
                {
                    inStream.Close();
                }
            }
            catch (Exception e)
            {
                // The input is closed here only if it was opened before the failure.
                if (inStream != null)
                    inStream.Close();
                error = e.Message;
                return false;
            }
                
                // Reached only when no catch returned false.
                return true;
        }
        /// <summary>
        /// Reads 16 until a conversion has stored a format, and setting it before then does
        /// nothing. Afterwards it changes the stored format object, which the next convert call
        /// replaces with the format of its own input.
        /// </summary>
        [DefaultValue(16)]
        [Category("Wave Input")]
        public int WaveSampleRate
        {
            get
            {
                return m_WaveFormat == null ? 16 : m_WaveFormat.nSamplesPerSec;
            }
            set
            {
                if (m_WaveFormat != null)
                    m_WaveFormat.nSamplesPerSec = value;
            }

        }
        [Category("Wave Input")]
        public AudioMode WaveAudioMode
        {
            get
            {
                // DependOnTheInputFile before any conversion, Mono for one channel and Stereo for
                // any other channel count.
                return m_WaveFormat == null ? AudioMode.DependOnTheInputFile : ((m_WaveFormat.nChannels == 1) ? AudioMode.Mono : AudioMode.Stereo);
                 
            }
        }
         
        [Category("Mp3 Output")]
        public string MP3MPEGVersion
        {
            get
            {
                // Fixed text with no setter.
                return "Mpeg3=MP3";
            }
        }

        [Category("Mp3 Output")]
        [DefaultValue(16)]
        public ushort MP3BitRate
        {
            get
            {
                // 16 before any conversion, otherwise the bitrate field of the stored encoder
                // config, which the setter writes only when that config exists.
                return m_MP3Config == null ? (ushort) 16 : m_MP3Config.format.mp3.wBitrate;
            }
            set
            {
                if (m_MP3Config != null)
                    m_MP3Config.format.mp3.wBitrate =value;
            }
        }
         
         
        [Category("Mp3 Output")]
        [DefaultValue(VBRMethod.DEFAULT)]
        public VBRMethod MP3VBRMethod
        {
            get
            {
                

                if (m_MP3Config == null)
                    return VBRMethod.DEFAULT;
                else
                {
                    // Maps the native VBRMETHOD value to the public VBRMethod enum; a value
                    // matching no case falls through to DEFAULT.
                    switch (m_MP3Config.format.lhv1.nVbrMethod)
                    {
                        case VBRMETHOD.VBR_METHOD_ABR: return VBRMethod.ABR;
                        case VBRMETHOD.VBR_METHOD_DEFAULT: return VBRMethod.DEFAULT;
                        case VBRMETHOD.VBR_METHOD_MTRH: return VBRMethod.MTRH;
                        case VBRMETHOD.VBR_METHOD_NEW: return VBRMethod.NEW;
                        case VBRMETHOD.VBR_METHOD_NONE: return VBRMethod.NONE;
                        case VBRMETHOD.VBR_METHOD_OLD: return VBRMethod.OLD;
                    }
                    return VBRMethod.DEFAULT;
                }
            }
            set
            {
                if (m_MP3Config == null)
                    return;
                // Maps back the other way; an unlisted value leaves the config unchanged, as does
                // any value set before a conversion.
                switch (value)
                {
                    case VBRMethod.ABR:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_ABR;
                        break;
                    case VBRMethod.DEFAULT:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_DEFAULT;
                        break;
                    case VBRMethod.MTRH:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_MTRH;
                        break;
                    case VBRMethod.NEW:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_NEW;
                        break;
                    case VBRMethod.NONE:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_NONE;
                        break;
                    case VBRMethod.OLD:
                        m_MP3Config.format.lhv1.nVbrMethod = VBRMETHOD.VBR_METHOD_OLD;
                        break;
                    default:
                        break;
                }
            }
        }
        [Category("Mp3 Output")]
        [DefaultValue(1)]
        public uint MP3VBRMaxBitRate
        {
            get
            {

                // 1 before any conversion, otherwise dwMaxBitrate of the stored config.
                return m_MP3Config == null ? 1 : m_MP3Config.format.lhv1.dwMaxBitrate ;
            }
            set
            {
                if (m_MP3Config != null )
                {
                    m_MP3Config.format.lhv1.dwMaxBitrate = value;
                }
            }
        }

        [Category("Mp3 Output")]
        [DefaultValue(1)]
        public uint MP3VBRAvgBitRate
        {
            get
            {

                // 1 before any conversion, otherwise dwVbrAbr_bps of the stored config.
                return m_MP3Config == null ? 1 : m_MP3Config.format.lhv1.dwVbrAbr_bps;
            }
            set
            {
                if (m_MP3Config != null)
                    m_MP3Config.format.lhv1.dwVbrAbr_bps = value;
            }
        }


        [Category("Mp3 Output")]
        [DefaultValue(0)]
        public int MP3VBRQuality 
        {
            get
            {
                // 0 before any conversion; the setter is ignored until a config exists.
                if (m_MP3Config == null)
                    return 0;
                else
                    return m_MP3Config.format.lhv1.nVBRQuality;
            }
            set
            {
                if (m_MP3Config != null)
                    m_MP3Config.format.lhv1.nVBRQuality = value;
            }
        }


    }

    
    /// <summary>
    /// Arguments of MP3CovertionStart: the input and output paths.
    /// </summary>
    public class MP3StartEventType : System.EventArgs 
    {
        public string inputpcm16;
        public string outputmp3;
    }
    /// <summary>
    /// Arguments of MP3ConvertionEnd; error is empty on success, and bsucess is false whenever the
    /// conversion failed or threw.
    /// </summary>
    public class MP3EndEventType : System.EventArgs
    {
        public string inputpcm16;
        public string outputmp3;
        public string error;
        public bool bsucess;
    }
    /// <summary>
    /// Arguments of MP3CovertionProgress; progress is a percentage of the input length read so far.
    /// </summary>
    public class MP3ProgressEventType : System.EventArgs
    {
        public string inputpcm16;
        public ushort progress;
    }
}
