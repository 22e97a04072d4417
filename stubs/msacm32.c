/* Stand-in for the Windows Audio Compression Manager (Msacm32.dll) on non-Windows builds.
   It holds only the calls that opening a reader makes: it suggests a 16-bit PCM format
   with the source's channels and sample rate and sizes buffers; it decodes nothing. */
#include <stdint.h>
#include <stdlib.h>

typedef struct {
    uint16_t formatTag, channels;
    uint32_t samplesPerSec, avgBytesPerSec;
    uint16_t blockAlign, bitsPerSample, cbSize;
} __attribute__((packed)) WAVEFORMATEX;

typedef struct { WAVEFORMATEX src, dst; } Stream;

uint32_t acmFormatSuggest(void *driver, WAVEFORMATEX *src, WAVEFORMATEX *dst, uint32_t dstSize, uint32_t flags)
{
    dst->formatTag = 1;
    dst->channels = src->channels;
    dst->samplesPerSec = src->samplesPerSec;
    dst->bitsPerSample = 16;
    dst->blockAlign = src->channels * 2;
    dst->avgBytesPerSec = src->samplesPerSec * dst->blockAlign;
    dst->cbSize = 0;
    return 0;
}

uint32_t acmStreamOpen(Stream **stream, void *driver, WAVEFORMATEX *src, WAVEFORMATEX *dst, void *filter,
                       uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    *stream = malloc(sizeof(Stream));
    (*stream)->src = *src;
    (*stream)->dst = *dst;
    return 0;
}

/* Flag 0 asks for the output size of cbInput source bytes, flag 1 for the source size of cbInput output bytes. */
uint32_t acmStreamSize(Stream *stream, uint32_t cbInput, uint32_t *outputBytes, uint32_t flags)
{
    WAVEFORMATEX *from = flags & 1 ? &stream->dst : &stream->src, *to = flags & 1 ? &stream->src : &stream->dst;
    *outputBytes = (uint32_t)((uint64_t)cbInput * to->avgBytesPerSec / from->avgBytesPerSec);
    return 0;
}

uint32_t acmStreamClose(Stream *stream, uint32_t flags)
{
    free(stream);
    return 0;
}
