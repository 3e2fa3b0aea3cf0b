/* Stand-in for the multimedia timer functions of Windows' winmm.dll that 008's AccurateTimer calls
 * (timeBeginPeriod, timeEndPeriod, timeSetEvent, timeKillEvent). Each timer set by timeSetEvent runs
 * on its own thread and calls the callback every `delay` ms (TIME_PERIODIC) or once (TIME_ONESHOT),
 * on absolute deadlines so that ticks don't drift. Linux sleeps are already fine-grained, so the
 * period calls only report success.
 * It also stands in for the waveOut calls that NAudio's WaveOutEvent makes for 004's Modal shaker
 * (waveOutOpen ... waveOutClose): one simulated output device that "plays" each written buffer in
 * real time at the format's byte rate on its own thread, then marks the header done (WHDR_DONE) and,
 * when opened with CALLBACK_FUNCTION, calls the callback with WOM_DONE. */
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

#define TIMERR_NOERROR 0
#define MMSYSERR_INVALPARAM 11
#define TIME_PERIODIC 1

typedef void (*TimerProc)(int id, int msg, intptr_t user, intptr_t dw1, intptr_t dw2);

typedef struct Timer
{
    int id;
    int delay;
    int periodic;
    TimerProc proc;
    intptr_t user;
    volatile int active;
    int detached;
    pthread_t thread;
    struct Timer *next;
} Timer;

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static Timer *s_timers;
static int s_nextId = 1;

int timeBeginPeriod(int msec) { (void)msec; return TIMERR_NOERROR; }

int timeEndPeriod(int msec) { (void)msec; return TIMERR_NOERROR; }

static void *TimerThread(void *arg)
{
    Timer *t = (Timer *)arg;
    struct timespec due;
    clock_gettime(CLOCK_MONOTONIC, &due);
    do
    {
        due.tv_nsec += (long)t->delay * 1000000L;
        due.tv_sec += due.tv_nsec / 1000000000L;
        due.tv_nsec %= 1000000000L;
        while (clock_nanosleep(CLOCK_MONOTONIC, TIMER_ABSTIME, &due, NULL) == EINTR)
        {
        }
        if (!t->active)
        {
            break;
        }
        t->proc(t->id, 0, t->user, 0, 0);
    } while (t->periodic && t->active);
    if (t->detached)
    {
        free(t);
    }
    return NULL;
}

int timeSetEvent(int delay, int resolution, TimerProc proc, intptr_t user, int eventType)
{
    (void)resolution;
    if (delay <= 0 || proc == NULL)
    {
        return 0;
    }
    Timer *t = (Timer *)calloc(1, sizeof(Timer));
    t->delay = delay;
    t->periodic = (eventType & TIME_PERIODIC) != 0;
    t->proc = proc;
    t->user = user;
    t->active = 1;
    pthread_mutex_lock(&s_lock);
    t->id = s_nextId++;
    if (pthread_create(&t->thread, NULL, TimerThread, t) != 0)
    {
        pthread_mutex_unlock(&s_lock);
        free(t);
        return 0;
    }
    t->next = s_timers;
    s_timers = t;
    pthread_mutex_unlock(&s_lock);
    return t->id;
}

int timeKillEvent(int id)
{
    pthread_mutex_lock(&s_lock);
    Timer **link = &s_timers;
    while (*link != NULL && (*link)->id != id)
    {
        link = &(*link)->next;
    }
    Timer *t = *link;
    if (t != NULL)
    {
        *link = t->next;
    }
    pthread_mutex_unlock(&s_lock);
    if (t == NULL)
    {
        return MMSYSERR_INVALPARAM;
    }
    t->active = 0;
    if (pthread_equal(t->thread, pthread_self()))
    {
        /* Killed from its own callback: the thread ends after the callback returns. */
        t->detached = 1;
        pthread_detach(t->thread);
        return TIMERR_NOERROR;
    }
    pthread_join(t->thread, NULL);
    free(t);
    return TIMERR_NOERROR;
}

/* ---- waveOut: the simulated output device ---- */

#define MMSYSERR_NOERROR 0
#define MMSYSERR_INVALHANDLE 5
#define WAVERR_STILLPLAYING 33
#define WAVE_FORMAT_QUERY 0x1
#define CALLBACK_TYPEMASK 0x70000
#define CALLBACK_FUNCTION 0x30000
#define WHDR_DONE 0x1
#define WHDR_PREPARED 0x2
#define WHDR_INQUEUE 0x10
#define WOM_OPEN 0x3BB
#define WOM_CLOSE 0x3BC
#define WOM_DONE 0x3BD

#pragma pack(push, 2)
typedef struct
{
    uint16_t formatTag;
    uint16_t channels;
    uint32_t samplesPerSec;
    uint32_t avgBytesPerSec;
    uint16_t blockAlign;
    uint16_t bitsPerSample;
    uint16_t extraSize;
} WaveFormat;
#pragma pack(pop)

typedef struct WaveHdr
{
    char *data;
    uint32_t bufferLength;
    uint32_t bytesRecorded;
    intptr_t user;
    uint32_t flags;
    uint32_t loops;
    struct WaveHdr *next;
    intptr_t reserved;
} WaveHdr;

typedef void (*WaveProc)(void *hwo, int msg, intptr_t instance, intptr_t p1, intptr_t p2);

typedef struct
{
    uint32_t byteRate;
    WaveProc proc;
    intptr_t instance;
    pthread_mutex_t lock;
    pthread_cond_t wake;
    WaveHdr *head, *tail;   /* the queue; head is playing since `started` */
    struct timespec started;
    int closing;
    pthread_t thread;
} WaveOut;

static void Done(WaveOut *w, WaveHdr *h)
{
    h->flags = (h->flags & ~WHDR_INQUEUE) | WHDR_DONE;
    if (w->proc != NULL)
    {
        w->proc(w, WOM_DONE, w->instance, (intptr_t)h, 0);
    }
}

static void *PlayThread(void *arg)
{
    WaveOut *w = (WaveOut *)arg;
    pthread_mutex_lock(&w->lock);
    while (!w->closing)
    {
        if (w->head == NULL)
        {
            pthread_cond_wait(&w->wake, &w->lock);
            continue;
        }
        WaveHdr *h = w->head;
        struct timespec due = w->started;
        uint64_t ns = (uint64_t)h->bufferLength * 1000000000ULL / w->byteRate;
        due.tv_sec += (time_t)(ns / 1000000000ULL);
        due.tv_nsec += (long)(ns % 1000000000ULL);
        due.tv_sec += due.tv_nsec / 1000000000L;
        due.tv_nsec %= 1000000000L;
        if (pthread_cond_timedwait(&w->wake, &w->lock, &due) != ETIMEDOUT || w->head != h)
        {
            continue;   /* reset or closed meanwhile */
        }
        w->head = h->next;
        if (w->head == NULL)
        {
            w->tail = NULL;
        }
        w->started = due;
        pthread_mutex_unlock(&w->lock);
        Done(w, h);
        pthread_mutex_lock(&w->lock);
    }
    pthread_mutex_unlock(&w->lock);
    return NULL;
}

int waveOutOpen(WaveOut **hwo, int device, const WaveFormat *format, intptr_t callback, intptr_t instance, int flags)
{
    (void)device;
    if (format == NULL || format->avgBytesPerSec == 0)
    {
        return MMSYSERR_INVALPARAM;
    }
    if (flags & WAVE_FORMAT_QUERY)
    {
        return MMSYSERR_NOERROR;
    }
    WaveOut *w = (WaveOut *)calloc(1, sizeof(WaveOut));
    w->byteRate = format->avgBytesPerSec;
    w->proc = (flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION ? (WaveProc)callback : NULL;
    w->instance = instance;
    pthread_mutex_init(&w->lock, NULL);
    pthread_condattr_t attr;
    pthread_condattr_init(&attr);
    pthread_condattr_setclock(&attr, CLOCK_MONOTONIC);
    pthread_cond_init(&w->wake, &attr);
    pthread_create(&w->thread, NULL, PlayThread, w);
    *hwo = w;
    if (w->proc != NULL)
    {
        w->proc(w, WOM_OPEN, w->instance, 0, 0);
    }
    return MMSYSERR_NOERROR;
}

int waveOutPrepareHeader(WaveOut *w, WaveHdr *h, int size)
{
    (void)w; (void)size;
    h->flags = (h->flags & ~WHDR_DONE) | WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

int waveOutUnprepareHeader(WaveOut *w, WaveHdr *h, int size)
{
    (void)w; (void)size;
    if (h->flags & WHDR_INQUEUE)
    {
        return WAVERR_STILLPLAYING;
    }
    h->flags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

int waveOutWrite(WaveOut *w, WaveHdr *h, int size)
{
    (void)size;
    pthread_mutex_lock(&w->lock);
    h->flags = (h->flags & ~WHDR_DONE) | WHDR_INQUEUE;
    h->next = NULL;
    if (w->tail == NULL)
    {
        w->head = h;
        clock_gettime(CLOCK_MONOTONIC, &w->started);
    }
    else
    {
        w->tail->next = h;
    }
    w->tail = h;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    return MMSYSERR_NOERROR;
}

int waveOutReset(WaveOut *w)
{
    pthread_mutex_lock(&w->lock);
    WaveHdr *h = w->head;
    w->head = w->tail = NULL;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    while (h != NULL)
    {
        WaveHdr *next = h->next;
        Done(w, h);
        h = next;
    }
    return MMSYSERR_NOERROR;
}

int waveOutClose(WaveOut *w)
{
    if (w == NULL)
    {
        return MMSYSERR_INVALHANDLE;
    }
    pthread_mutex_lock(&w->lock);
    if (w->head != NULL)
    {
        pthread_mutex_unlock(&w->lock);
        return WAVERR_STILLPLAYING;
    }
    w->closing = 1;
    pthread_cond_signal(&w->wake);
    pthread_mutex_unlock(&w->lock);
    pthread_join(w->thread, NULL);
    if (w->proc != NULL)
    {
        w->proc(w, WOM_CLOSE, w->instance, 0, 0);
    }
    pthread_cond_destroy(&w->wake);
    pthread_mutex_destroy(&w->lock);
    free(w);
    return MMSYSERR_NOERROR;
}
