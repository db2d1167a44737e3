/*
 * Stand-in for NorroDex's native player (libManaged.dll and MediaFoundationInterop.dll on
 * Windows: Media Foundation playback, the Direct3D 9 presenter, output protection and the
 * remote-live socket). None of that can run here. This library keeps each player's state (url,
 * start position, playing or paused, rate, volume, mute), moves the position with a clock while
 * playing and answers from that state; its remote-live client opens a TCP connection to the
 * device and closes it on stop, but reads no stream. It has no decoder and no
 * Direct3D device: a local file plays for its size at a nominal 8 Mbit/s, a stream or a live
 * channel has no known length, and the presenter hands each frame to NorroDex with a numbered
 * placeholder in place of a surface, a new one per open. Its copy-protection
 * check answers as a display without HDCP does: it always refuses.
 * Mapped for Mono by NorroDex.dll.config.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <sys/socket.h>

#define E_FAIL ((int)0x80004005)
#define E_POINTER ((int)0x80004003)
#define WM_APP_PLAYER_EVENT 0x8001
#define BYTES_PER_SECOND 1000000.0

typedef struct Presenter Presenter;
typedef int (*PresentSurface)(Presenter *wrapper, void *surface);
typedef void (*EndOfStream)(intptr_t holder);

/* Laid out as Module1.PresenterWrapperPresentSurface reads the x86 wrapper: the player's GCHandle
 * at offset 4, the last surface presented at offset 12, both 32-bit. */
struct Presenter {
	int32_t reserved0;
	int32_t holder;
	int32_t reserved8;
	int32_t surface;
	PresentSurface present_surface;
	EndOfStream end_of_stream;
};

typedef struct {
	pthread_mutex_t lock;
	pthread_t thread;
	int running;
	Presenter *presenter;
	int32_t surface;
	char url[2048];
	int start;
	int open;
	int playing;
	int ended;
	int duration;
	double rate;
	double base;
	struct timespec mark;
	float volume;
	unsigned char mute;
} Player;

typedef struct {
	int socket;
} RemoteLiveClient;

static FILE *log_file;
static int32_t surfaces;

static double now_seconds(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec + t.tv_nsec / 1e9;
}

static double mark_seconds(Player *p)
{
	return p->mark.tv_sec + p->mark.tv_nsec / 1e9;
}

/* Position in seconds; the caller holds the lock. */
static double position(Player *p)
{
	double pos = p->base;
	if (p->playing)
		pos += (now_seconds() - mark_seconds(p)) * p->rate;
	if (p->duration > 0 && pos > p->duration)
		pos = p->duration;
	return pos;
}

static void set_position(Player *p, double pos)
{
	p->base = pos;
	clock_gettime(CLOCK_MONOTONIC, &p->mark);
}

static void present(Player *p, int32_t surface)
{
	if (p->presenter && p->presenter->present_surface)
		p->presenter->present_surface(p->presenter, (void *)(intptr_t)surface);
}

static void end_of_stream(Player *p)
{
	if (p->presenter && p->presenter->end_of_stream)
		p->presenter->end_of_stream(p->presenter->holder);
}

static void *clock_thread(void *arg)
{
	Player *p = arg;
	for (;;) {
		int32_t surface = 0;
		int ended = 0;
		pthread_mutex_lock(&p->lock);
		if (!p->running) {
			pthread_mutex_unlock(&p->lock);
			break;
		}
		if (p->playing) {
			surface = p->surface;
			if (p->duration > 0 && position(p) >= p->duration) {
				set_position(p, p->duration);
				p->playing = 0;
				p->ended = ended = 1;
			}
		}
		pthread_mutex_unlock(&p->lock);
		if (ended)
			end_of_stream(p);
		else if (surface)
			present(p, surface);
		usleep(40000);
	}
	return NULL;
}

void LorrazoInitialize(const char *settings)
{
	if (settings && *settings && !log_file)
		log_file = fopen(settings, "a");
}

void LorrazoTerminate(void)
{
	if (log_file)
		fclose(log_file);
	log_file = NULL;
}

void DebugTrace(const char *file, int line, const char *message)
{
	FILE *out = log_file ? log_file : stderr;
	if (file && *file)
		fprintf(out, "%s(%d): %s\n", file, line, message ? message : "");
	else
		fprintf(out, "%s\n", message ? message : "");
	fflush(out);
}

Presenter *EVRCustomPresenterWrapper_Create(intptr_t holder, PresentSurface present_surface, EndOfStream end_of_stream)
{
	Presenter *presenter = calloc(1, sizeof(Presenter));
	presenter->holder = (int32_t)holder;
	presenter->present_surface = present_surface;
	presenter->end_of_stream = end_of_stream;
	return presenter;
}

void EVRCustomPresenterWrapper_Release(Presenter *presenter)
{
	free(presenter);
}

Player *CPlayer_Create(void *hwnd, Presenter *presenter)
{
	Player *p = calloc(1, sizeof(Player));
	(void)hwnd;
	pthread_mutex_init(&p->lock, NULL);
	p->presenter = presenter;
	p->rate = 1.0;
	p->volume = 1.0f;
	p->running = 1;
	pthread_create(&p->thread, NULL, clock_thread, p);
	return p;
}

/* url is lorrazo://file?PATH, lorrazo://http?HOST:PORT/ID or lorrazo://live?TUNER. */
int CPlayer_OpenURL(Player *p, const char *url, int lastPos)
{
	struct stat st;
	int duration = 0;
	if (!p || !url)
		return E_POINTER;
	if (strncmp(url, "lorrazo://file?", 15) == 0) {
		if (stat(url + 15, &st) != 0)
			return E_FAIL;
		duration = (int)((st.st_size + BYTES_PER_SECOND - 1) / BYTES_PER_SECOND);
	}
	pthread_mutex_lock(&p->lock);
	snprintf(p->url, sizeof(p->url), "%s", url);
	p->start = lastPos;
	p->duration = duration;
	p->surface = __sync_add_and_fetch(&surfaces, 1);
	p->open = 1;
	p->ended = 0;
	p->playing = 1;
	set_position(p, lastPos < 0 ? 0 : lastPos);
	pthread_mutex_unlock(&p->lock);
	return 0;
}

int CPlayer_Play(Player *p)
{
	if (!p || !p->open)
		return E_FAIL;
	pthread_mutex_lock(&p->lock);
	if (!p->playing && !p->ended) {
		set_position(p, position(p));
		p->playing = 1;
	}
	pthread_mutex_unlock(&p->lock);
	return 0;
}

int CPlayer_Pause(Player *p)
{
	if (!p || !p->open)
		return E_FAIL;
	pthread_mutex_lock(&p->lock);
	set_position(p, position(p));
	p->playing = 0;
	pthread_mutex_unlock(&p->lock);
	return 0;
}

/* Seeking starts playing from there. */
int CPlayer_Seek(Player *p, int sec)
{
	if (!p || !p->open)
		return E_FAIL;
	pthread_mutex_lock(&p->lock);
	if (sec < 0)
		sec = 0;
	if (p->duration > 0 && sec > p->duration)
		sec = p->duration;
	set_position(p, sec);
	p->ended = 0;
	p->playing = 1;
	pthread_mutex_unlock(&p->lock);
	return 0;
}

int CPlayer_SetRate(Player *p, int rate)
{
	if (!p || rate <= 0)
		return E_FAIL;
	pthread_mutex_lock(&p->lock);
	set_position(p, position(p));
	p->rate = rate;
	pthread_mutex_unlock(&p->lock);
	return 0;
}

int CPlayer_GetTime(Player *p)
{
	int pos;
	if (!p)
		return 0;
	pthread_mutex_lock(&p->lock);
	pos = (int)position(p);
	pthread_mutex_unlock(&p->lock);
	return pos;
}

int CPlayer_GetDuration(Player *p)
{
	return p ? p->duration : 0;
}

int CPlayer_GetTotalSec(Player *p)
{
	return p ? p->duration : 0;
}

void CPlayer_SetVolume(Player *p, float volume)
{
	if (p)
		p->volume = volume < 0 ? 0 : volume > 1 ? 1 : volume;
}

float CPlayer_GetVolume(Player *p)
{
	return p ? p->volume : 1.0f;
}

void CPlayer_SetMute(Player *p, unsigned char mute)
{
	if (p)
		p->mute = mute != 0;
}

unsigned char CPlayer_GetMute(Player *p)
{
	return p ? p->mute : 0;
}

/* The player's own window message; the stand-in posts none, so it is handled only if sent. */
unsigned char CPlayer_HandleEvent(Player *p, int msg, intptr_t wParam, intptr_t lParam)
{
	(void)wParam;
	(void)lParam;
	return p && msg == WM_APP_PLAYER_EVENT;
}

int CPlayer_Shutdown(Player *p, void *hwnd)
{
	(void)hwnd;
	if (!p)
		return E_POINTER;
	pthread_mutex_lock(&p->lock);
	p->running = 0;
	p->playing = 0;
	p->open = 0;
	pthread_mutex_unlock(&p->lock);
	if (pthread_equal(p->thread, pthread_self()))
		pthread_detach(p->thread);
	else
		pthread_join(p->thread, NULL);
	return 0;
}

void CPlayer_Release(Player *p)
{
	if (!p)
		return;
	pthread_mutex_destroy(&p->lock);
	free(p);
}

/* Output protection: this machine has no display that supports HDCP. */
void *LorrazoHdcpManager_Create(void)
{
	return calloc(1, 1);
}

int LorrazoHdcpManager_CheckProtect(void *manager)
{
	(void)manager;
	return -1;
}

void LorrazoHdcpManager_Release(void *manager)
{
	free(manager);
}

RemoteLiveClient *LorrazoRemoteLiveClient_Create(void)
{
	RemoteLiveClient *client = calloc(1, sizeof(RemoteLiveClient));
	client->socket = -1;
	return client;
}

void LorrazoRemoteLiveClient_Stop(RemoteLiveClient *client)
{
	if (client && client->socket >= 0) {
		close(client->socket);
		client->socket = -1;
	}
}

/* Connects to the device at ip:port for the tuner; true when connected. */
unsigned char LorrazoRemoteLiveClient_Start(RemoteLiveClient *client, const char *ip, int port, int tuner)
{
	struct sockaddr_in address = { 0 };
	if (!client || !ip || port <= 0 || port > 65535 || tuner < 0)
		return 0;
	address.sin_family = AF_INET;
	address.sin_port = htons(port);
	if (inet_pton(AF_INET, ip, &address.sin_addr) != 1)
		return 0;
	LorrazoRemoteLiveClient_Stop(client);
	client->socket = socket(AF_INET, SOCK_STREAM, 0);
	if (client->socket >= 0 && connect(client->socket, (struct sockaddr *)&address, sizeof(address)) != 0)
		LorrazoRemoteLiveClient_Stop(client);
	return client->socket >= 0;
}

void LorrazoRemoteLiveClient_Release(RemoteLiveClient *client)
{
	LorrazoRemoteLiveClient_Stop(client);
	free(client);
}
