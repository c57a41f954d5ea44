/* Stand-in for the native Milenor library's storage part and the storage server behind it.
 * It keeps values per bucket, per account and per key for the life of the process; the
 * signed-in account is one id it names itself, so it stands in for sign-in too.
 * Answers synchronously through the handlers given to setCallbacks. */
#include <stdlib.h>
#include <string.h>

typedef void (*GetSuccessHandler)(const char *key, const char *value, void *onSuccess, void *onError);
typedef void (*GetByAccountIdHandler)(const char *key, const char **accountIds, const char **values, int count, void *onSuccess, void *onError);
typedef void (*SetSuccessHandler)(const char *key, void *onSuccess, void *onError);
typedef void (*ErrorHandler)(const char *key, int error, const char *localValue, const char *remoteValue, void *onSuccess, void *onError);

/* MilenorStorage.Error */
enum { MalformedRequestError = 1, NoSuchKeyError = 2, ConflictError = 3 };

static const char *SIGNED_IN_ACCOUNT = "account-1";

struct entry {
	int bucket;
	const char *account;
	char *key, *value;
	struct entry *next;
};

static struct entry *g_entries;
static GetSuccessHandler g_get_success;
static GetByAccountIdHandler g_get_by_account_id_success;
static SetSuccessHandler g_set_success;
static ErrorHandler g_error;

static struct entry *find(int bucket, const char *account, const char *key)
{
	struct entry *e;
	for (e = g_entries; e; e = e->next)
		if (e->bucket == bucket && !strcmp(e->account, account) && key && !strcmp(e->key, key))
			return e;
	return NULL;
}

void _milenor_storage_setCallbacks(GetSuccessHandler get_success, GetByAccountIdHandler get_by_account_id_success, SetSuccessHandler set_success, ErrorHandler error)
{
	g_get_success = get_success;
	g_get_by_account_id_success = get_by_account_id_success;
	g_set_success = set_success;
	g_error = error;
}

void _milenor_storage_releaseCallbacks(void)
{
	_milenor_storage_setCallbacks(NULL, NULL, NULL, NULL);
}

void _milenor_storage_get(int bucket, const char *key, void *onSuccess, void *onError)
{
	struct entry *e = find(bucket, SIGNED_IN_ACCOUNT, key);
	if (e)
		g_get_success(key, e->value, onSuccess, onError);
	else
		g_error(key, NoSuchKeyError, NULL, NULL, onSuccess, onError);
}

void _milenor_storage_get_by_account_ids(int bucket, const char **accountIds, int count, const char *key, void *onSuccess, void *onError)
{
	const char *ids[count + 1], *values[count + 1];
	int i, found = 0;
	for (i = 0; i < count; i++) {
		struct entry *e = find(bucket, accountIds[i], key);
		if (e) {
			ids[found] = e->account;
			values[found++] = e->value;
		}
	}
	if (found)
		g_get_by_account_id_success(key, ids, values, found, onSuccess, onError);
	else
		g_error(key, NoSuchKeyError, NULL, NULL, onSuccess, onError);
}

void _milenor_storage_set(int bucket, const char *key, const char *value, void *onSuccess, void *onError)
{
	struct entry *e;
	if (!key || !*key) {
		g_error(key, MalformedRequestError, value, NULL, onSuccess, onError);
		return;
	}
	if (!value)
		value = "";
	e = find(bucket, SIGNED_IN_ACCOUNT, key);
	if (e && !strcmp(e->value, value)) {
		g_error(key, ConflictError, value, e->value, onSuccess, onError);
		return;
	}
	if (!e) {
		e = calloc(1, sizeof *e);
		e->bucket = bucket;
		e->account = SIGNED_IN_ACCOUNT;
		e->key = strdup(key);
		e->next = g_entries;
		g_entries = e;
	} else {
		free(e->value);
	}
	e->value = strdup(value);
	g_set_success(key, onSuccess, onError);
}
