/*
 * Stand-in for the wave output device of Windows CE's coredll.dll, for machines without
 * Windows CE. It plays nothing: the audio written to the device goes to waveout.raw in the
 * current directory. Each device message is sent at once, on the caller's thread, by calling
 * the callback window's handle as its window procedure.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef unsigned int UINT;
typedef uint32_t DWORD;
typedef uintptr_t DWORD_PTR;
typedef intptr_t (*WNDPROC)(void *hwnd, UINT msg, uintptr_t wParam, intptr_t lParam);

#define CALLBACK_TYPEMASK 0x00070000
#define CALLBACK_WINDOW 0x00010000
#define MM_WOM_OPEN 0x3BB
#define MM_WOM_CLOSE 0x3BC
#define MM_WOM_DONE 0x3BD
#define WHDR_DONE 1
#define WHDR_PREPARED 2
#define MMSYSERR_NOERROR 0
#define MMSYSERR_ERROR 1

typedef struct {
    uint16_t wFormatTag, nChannels;
    DWORD nSamplesPerSec, nAvgBytesPerSec;
    uint16_t nBlockAlign, wBitsPerSample, cbSize;
} WAVEFORMATEX;

typedef struct wavehdr_tag {
    char *lpData;
    DWORD dwBufferLength, dwBytesRecorded;
    DWORD_PTR dwUser;
    DWORD dwFlags, dwLoops;
    struct wavehdr_tag *lpNext;
    DWORD_PTR reserved;
} WAVEHDR;

/* An open device: what a HWAVEOUT points to. */
typedef struct {
    FILE *file;
    WNDPROC window;
} *HWAVEOUT;

static void send(HWAVEOUT hwo, UINT msg, intptr_t lParam)
{
    if (hwo->window)
        hwo->window((void *)hwo->window, msg, (uintptr_t)hwo, lParam);
}

UINT waveOutOpen(HWAVEOUT *phwo, UINT uDeviceID, const WAVEFORMATEX *pwfx, DWORD_PTR dwCallback,
                 DWORD_PTR dwInstance, DWORD fdwOpen)
{
    FILE *file = fopen("waveout.raw", "wb");
    if (!file)
        return MMSYSERR_ERROR;
    HWAVEOUT hwo = calloc(1, sizeof *hwo);
    hwo->file = file;
    if ((fdwOpen & CALLBACK_TYPEMASK) == CALLBACK_WINDOW)
        hwo->window = (WNDPROC)dwCallback;
    fprintf(stderr, "waveOutOpen: %u channels, %u Hz, %u bits\n",
            pwfx->nChannels, pwfx->nSamplesPerSec, pwfx->wBitsPerSample);
    *phwo = hwo;
    send(hwo, MM_WOM_OPEN, 0);
    return MMSYSERR_NOERROR;
}

UINT waveOutPrepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    pwh->dwFlags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

UINT waveOutWrite(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    if (fwrite(pwh->lpData, 1, pwh->dwBufferLength, hwo->file) != pwh->dwBufferLength)
        return MMSYSERR_ERROR;
    pwh->dwFlags |= WHDR_DONE;
    send(hwo, MM_WOM_DONE, (intptr_t)pwh);
    return MMSYSERR_NOERROR;
}

UINT waveOutUnprepareHeader(HWAVEOUT hwo, WAVEHDR *pwh, UINT cbwh)
{
    pwh->dwFlags &= ~WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

UINT waveOutClose(HWAVEOUT hwo)
{
    fclose(hwo->file);
    send(hwo, MM_WOM_CLOSE, 0);
    free(hwo);
    return MMSYSERR_NOERROR;
}
