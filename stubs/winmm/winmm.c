/* Stand-in for the multimedia timer functions of Windows' winmm.dll that 008's AccurateTimer calls
 * (timeBeginPeriod, timeEndPeriod, timeSetEvent, timeKillEvent). Each timer set by timeSetEvent runs
 * on its own thread and calls the callback every `delay` ms (TIME_PERIODIC) or once (TIME_ONESHOT),
 * on absolute deadlines so that ticks don't drift. Linux sleeps are already fine-grained, so the
 * period calls only report success. */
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
