/* Stand-in for LAME's lame_enc.dll, built as liblame_enc.dll.so so that
   DllImport("lame_enc.dll") finds it. It has the four calls that Mp3Writer makes, with the DLL's
   types and BE_CONFIG layout, and hands the encoding on to Debian's libmp3lame. Only the classic
   MP3 config (BE_CONFIG_MP3) is taken. */
#include <stdint.h>
#include <lame/lame.h>

#define BE_CONFIG_MP3 0
#define BE_MP3_MODE_MONO 3

#define BE_ERR_SUCCESSFUL 0
#define BE_ERR_INVALID_FORMAT 1
#define BE_ERR_INVALID_FORMAT_PARAMETERS 2
#define BE_ERR_NO_MORE_HANDLES 3
#define BE_ERR_INVALID_HANDLE 4
#define BE_ERR_BUFFER_TOO_SMALL 5

#pragma pack(push, 1)
typedef struct
{
    uint32_t dwConfig;
    union
    {
        struct
        {
            uint32_t dwSampleRate;
            uint8_t byMode;
            uint16_t wBitrate;
        } mp3;
        uint8_t size[327];
    } format;
} BE_CONFIG;
#pragma pack(pop)

#define MAX_STREAMS 64
static lame_t streams[MAX_STREAMS];

/* A handle is its stream's index plus one, so 0 is never a valid handle. */
static lame_t stream(uint32_t handle)
{
    return handle >= 1 && handle <= MAX_STREAMS ? streams[handle - 1] : NULL;
}

/* LAME's rule for the output buffer of one chunk: 1.25 x samples per channel + 7200. */
static int buffer_size(lame_t gf)
{
    return 5 * lame_get_framesize(gf) / 4 + 7200;
}

uint32_t beInitStream(const BE_CONFIG *config, uint32_t *samples, uint32_t *bufferSize, uint32_t *handle)
{
    uint32_t h = 0;
    int channels = config->format.mp3.byMode == BE_MP3_MODE_MONO ? 1 : 2;
    lame_t gf;

    if (config->dwConfig != BE_CONFIG_MP3)
        return BE_ERR_INVALID_FORMAT;
    while (h < MAX_STREAMS && streams[h])
        h++;
    if (h == MAX_STREAMS || !(gf = lame_init()))
        return BE_ERR_NO_MORE_HANDLES;
    lame_set_in_samplerate(gf, config->format.mp3.dwSampleRate);
    lame_set_num_channels(gf, channels);
    /* The DLL's modes are numbered as LAME's: stereo, joint stereo, dual channel, mono. */
    lame_set_mode(gf, (MPEG_mode)config->format.mp3.byMode);
    lame_set_brate(gf, config->format.mp3.wBitrate);
    if (lame_init_params(gf) < 0)
    {
        lame_close(gf);
        return BE_ERR_INVALID_FORMAT_PARAMETERS;
    }
    streams[h] = gf;
    *samples = lame_get_framesize(gf) * channels;
    *bufferSize = buffer_size(gf);
    *handle = h + 1;
    return BE_ERR_SUCCESSFUL;
}

uint32_t beEncodeChunk(uint32_t handle, uint32_t nSamples, short *samples, uint8_t *output, uint32_t *outputSize)
{
    lame_t gf = stream(handle);
    int n;

    if (!gf)
        return BE_ERR_INVALID_HANDLE;
    if (lame_get_num_channels(gf) == 1)
        n = lame_encode_buffer(gf, samples, samples, nSamples, output, buffer_size(gf));
    else
        n = lame_encode_buffer_interleaved(gf, samples, nSamples / 2, output, buffer_size(gf));
    if (n < 0)
        return BE_ERR_BUFFER_TOO_SMALL;
    *outputSize = n;
    return BE_ERR_SUCCESSFUL;
}

uint32_t beDeinitStream(uint32_t handle, uint8_t *output, uint32_t *outputSize)
{
    lame_t gf = stream(handle);
    int n;

    if (!gf)
        return BE_ERR_INVALID_HANDLE;
    n = lame_encode_flush(gf, output, buffer_size(gf));
    if (n < 0)
        return BE_ERR_BUFFER_TOO_SMALL;
    *outputSize = n;
    return BE_ERR_SUCCESSFUL;
}

uint32_t beCloseStream(uint32_t handle)
{
    lame_t gf = stream(handle);

    if (!gf)
        return BE_ERR_INVALID_HANDLE;
    lame_close(gf);
    streams[handle - 1] = NULL;
    return BE_ERR_SUCCESSFUL;
}
