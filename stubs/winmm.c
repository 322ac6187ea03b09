/* Stand-in for winmm.dll's waveOut functions: one sound output device. It plays the buffers it is
   given in real time on its own thread, appends what it played to the file named by the
   environment variable WINMM_STUB_FILE (read at waveOutOpen; nothing is written when unset) and
   hands each buffer back as done (WHDR_DONE and the WOM_DONE callback). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <time.h>

#define WHDR_DONE 1
#define WHDR_PREPARED 2
#define WHDR_INQUEUE 16
#define WOM_DONE 0x3BD

typedef struct { uint16_t wFormatTag, nChannels; uint32_t nSamplesPerSec, nAvgBytesPerSec; uint16_t nBlockAlign, wBitsPerSample, cbSize; } WAVEFORMATEX;
typedef struct wavehdr { char *lpData; uint32_t dwBufferLength, dwBytesRecorded; uintptr_t dwUser; uint32_t dwFlags, dwLoops; struct wavehdr *lpNext; uintptr_t reserved; } WAVEHDR;
typedef void (*Callback)(void *device, unsigned msg, uintptr_t instance, uintptr_t param1, uintptr_t param2);

typedef struct {
    Callback callback;
    uintptr_t instance;
    uint32_t bytesPerSec;
    char *file;
    WAVEHDR *first, *last;  /* the buffers waiting to be played, linked by lpNext */
    unsigned resets;
    int closing;
    struct timespec clock;  /* when what was written so far has been played */
    pthread_mutex_t lock;
    pthread_cond_t cond;
    pthread_t thread;
} Device;

static void giveBack(Device *d, WAVEHDR *h)
{
    h->dwFlags = (h->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    if (d->callback)
        d->callback(d, WOM_DONE, d->instance, (uintptr_t)h, 0);
}

static void *play(void *arg)
{
    Device *d = arg;
    pthread_mutex_lock(&d->lock);
    while (!d->closing) {
        WAVEHDR *h = d->first;
        if (!h) {
            pthread_cond_wait(&d->cond, &d->lock);
            continue;
        }
        struct timespec now;
        clock_gettime(CLOCK_REALTIME, &now);
        if (now.tv_sec > d->clock.tv_sec || (now.tv_sec == d->clock.tv_sec && now.tv_nsec > d->clock.tv_nsec))
            d->clock = now;
        long long ns = d->clock.tv_nsec + (long long)h->dwBufferLength * 1000000000 / d->bytesPerSec;
        d->clock.tv_sec += ns / 1000000000;
        d->clock.tv_nsec = ns % 1000000000;
        unsigned resets = d->resets;
        while (!d->closing && d->resets == resets && pthread_cond_timedwait(&d->cond, &d->lock, &d->clock) == 0)
            ;
        if (d->closing || d->resets != resets)
            continue;
        d->first = h->lpNext;
        if (d->file) {
            FILE *f = fopen(d->file, "ab");
            if (f) {
                fwrite(h->lpData, 1, h->dwBufferLength, f);
                fclose(f);
            }
        }
        pthread_mutex_unlock(&d->lock);
        giveBack(d, h);
        pthread_mutex_lock(&d->lock);
    }
    pthread_mutex_unlock(&d->lock);
    return NULL;
}

unsigned waveOutGetNumDevs(void)
{
    return 1;
}

unsigned waveOutOpen(Device **device, unsigned id, const WAVEFORMATEX *format, Callback callback, uintptr_t instance, uint32_t flags)
{
    Device *d = calloc(1, sizeof(Device));
    d->callback = callback;
    d->instance = instance;
    d->bytesPerSec = format->nAvgBytesPerSec ? format->nAvgBytesPerSec : 1;
    const char *file = getenv("WINMM_STUB_FILE");
    d->file = file && *file ? strdup(file) : NULL;
    pthread_mutex_init(&d->lock, NULL);
    pthread_cond_init(&d->cond, NULL);
    pthread_create(&d->thread, NULL, play, d);
    *device = d;
    return 0;
}

unsigned waveOutPrepareHeader(Device *d, WAVEHDR *h, unsigned size)
{
    h->dwFlags |= WHDR_PREPARED;
    return 0;
}

unsigned waveOutUnprepareHeader(Device *d, WAVEHDR *h, unsigned size)
{
    h->dwFlags &= ~WHDR_PREPARED;
    return 0;
}

unsigned waveOutWrite(Device *d, WAVEHDR *h, unsigned size)
{
    pthread_mutex_lock(&d->lock);
    h->dwFlags = (h->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    h->lpNext = NULL;
    if (d->first)
        d->last->lpNext = h;
    else
        d->first = h;
    d->last = h;
    pthread_cond_broadcast(&d->cond);
    pthread_mutex_unlock(&d->lock);
    return 0;
}

/* Stops playing and hands back every buffer not played yet. */
unsigned waveOutReset(Device *d)
{
    pthread_mutex_lock(&d->lock);
    WAVEHDR *h = d->first;
    d->first = d->last = NULL;
    d->resets++;
    pthread_cond_broadcast(&d->cond);
    pthread_mutex_unlock(&d->lock);
    while (h) {
        WAVEHDR *next = h->lpNext;
        giveBack(d, h);
        h = next;
    }
    return 0;
}

unsigned waveOutClose(Device *d)
{
    pthread_mutex_lock(&d->lock);
    d->closing = 1;
    pthread_cond_broadcast(&d->cond);
    pthread_mutex_unlock(&d->lock);
    pthread_join(d->thread, NULL);
    free(d->file);
    free(d);
    return 0;
}
