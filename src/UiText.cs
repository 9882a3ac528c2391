/*
 * Holds one shared, bindable table of display text, keyed by string, with one column per supported
 * language, and switches every label at once by moving a single column index. Set normalizes a
 * language code, updates _index and Language, and raises PropertyChanged so bound properties
 * re-read; Get, Format and the many getters then read Map[key][_index]. LocateError and
 * ServerError turn exact English error sentences passed in into the matching row in the current
 * language. Codes, Cultures and every Map row are parallel and must stay in the same order, which
 * the static constructor checks for Map when the type is first initialized.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace DraveVel
{
    // The launcher's whole user interface, in five languages. A screen binds to
    // this one object and every label in it reads from Map below, so adding a
    // language means adding one column to each entry rather than walking the
    // screen looking for text anywhere.
    public sealed class UiText : INotifyPropertyChanged
    {
        /// <summary>
        /// Language codes in column order: position i here is position i in Cultures and column i
        /// of every Map row, so en is column 0, es 1, fr 2, de 3 and ru 4. Set stores the index
        /// found here in _index. Reordering this array without reordering Cultures and every Map
        /// row would show one language's text under another's code, and adding a code without
        /// lengthening every row makes the static constructor throw.
        /// </summary>
        private static readonly string[] Codes = { "en", "es", "fr", "de", "ru" };

        /// <summary>
        /// Cultures used by Format for numbers and dates, one per entry of Codes and in the same
        /// order, so Culture can return Cultures[_index]. CultureInfo.GetCultureInfo returns a
        /// cached read-only culture and throws CultureNotFoundException for a name the system does
        /// not know; because this runs as a static initializer, such a failure would surface as a
        /// TypeInitializationException on the first use of UiText. The static constructor checks
        /// Map rows against Codes but does not check this array's length, so it has to be kept at
        /// five by hand.
        /// </summary>
        private static readonly CultureInfo[] Cultures =
        {
            CultureInfo.GetCultureInfo("en-GB"), CultureInfo.GetCultureInfo("es-ES"),
            CultureInfo.GetCultureInfo("fr-FR"), CultureInfo.GetCultureInfo("de-DE"),
            CultureInfo.GetCultureInfo("ru-RU")
        };

        /// <summary>
        /// Single shared instance for screens to bind to. Static field initializers run in text
        /// order, so this object is built after Codes and Cultures but before Map is assigned and
        /// before the static constructor's length check. That works because building an instance
        /// only sets _index to 0 and Language to "en" and never reads Map; any instance setup that
        /// did read Map would find it null at this point.
        /// </summary>
        public static UiText S { get; } = new UiText();
        /// <summary>
        /// Raised only by Set, and only when the language actually changes; handlers get two calls
        /// per change, first with an empty property name, then with "Language".
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Column index into Cultures and every Map row; it starts at 0, English, matching the
        /// initial Language of "en". Only Set changes it, and always to an index taken from Codes,
        /// so Get and Culture stay in range as long as the array lengths agree.
        /// </summary>
        private int _index;

        /// <summary>
        /// Current two-letter code, always one of the entries in Codes. Set keeps it in step with
        /// _index; the initial pair of 0 and "en" is what lets a first Set("en") return without
        /// raising any event.
        /// </summary>
        public string Language { get; private set; } = "en";
        /// <summary>
        /// Computed on each read rather than stored, so it follows _index with no separate update
        /// and always changes together with the text columns; after Set("de") it returns the de-DE
        /// culture.
        /// </summary>
        public CultureInfo Culture { get { return Cultures[_index]; } }

        /// <summary>
        /// Switches the whole UI to another language. Any input is accepted: null, blanks, mixed
        /// case or an unknown code all end on a valid column, with English as the fallback.
        /// Example: Set(" FR ") normalizes to "fr", finds index 2, sets _index to 2 and Language to
        /// "fr", so Culture becomes fr-FR and every getter now returns the French column; a second
        /// Set("fr") then finds nothing to change and returns without events.
        /// </summary>
        public void Set(string code)
        {
            // Normalize never returns null and only returns a code that is in Codes, so the lookup
            // below finds a match; "pt" and "en-US" both come back as "en".
            string want = Normalize(code);
            // Array.IndexOf compares strings with the default ordinal equality, so the lowercase
            // result of Normalize matches the lowercase entries in Codes exactly.
            int next = Array.IndexOf(Codes, want);
            // A code not found in Codes falls back to column 0, English.
            if (next < 0) next = 0;
            // Skips both the state change and the notifications when nothing would change, so
            // repeated calls with the current language do not make bound screens re-read every
            // label. Both fields are compared, so _index and Language must agree before the call
            // counts as a no-op. Example: from the starting state, Set("EN") normalizes to "en",
            // finds 0, and returns here.
            if (next == _index && Language == Codes[next]) return;
            // Both fields are updated before any handler runs, so a handler reading Get, Culture
            // or Language inside the event already sees the new language.
            _index = next;
            // Stored from Codes rather than from the caller's input, so Language holds the
            // normalized code and never the raw text passed in, such as " FR ".
            Language = Codes[next];
            // Raising an event with no subscribers would dereference a null delegate and throw
            // NullReferenceException. With handlers attached, both notifications run synchronously
            // on the thread that called Set.
            if (PropertyChanged != null)
            {
                // A null or empty name covers every property the UI binds, so
                // switching language does not have to name them one by one.
                PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
                // Sent after the empty-name notice, so a handler that listens only for the
                // Language name still learns of the switch, and it runs with Language already
                // holding the new code.
                PropertyChanged(this, new PropertyChangedEventArgs("Language"));
            }
        }

        /// <summary>
        /// Reduces any caller-supplied language code to one of the five in Codes. It trims
        /// whitespace and lowercases with the invariant culture, then accepts only an exact
        /// two-letter match; everything else, including null, empty, region tags such as "de-DE"
        /// and unlisted codes, becomes "en". Example: "  RU " becomes "ru", while "ru-RU" becomes
        /// "en" because no prefix is taken.
        /// </summary>
        public static string Normalize(string code)
        {
            // The null-coalescing step turns null into an empty string so Trim cannot throw;
            // ToLowerInvariant keeps the result independent of the current thread culture, under
            // which the lowercasing of some letters differs.
            string c = (code ?? "").Trim().ToLowerInvariant();
            // This list repeats the contents of Codes and must be kept in step with it: a language
            // added to Codes and Map but not here would be mapped to "en", and Set could never
            // select it.
            if (c == "es" || c == "fr" || c == "de" || c == "ru" || c == "en") return c;
            // English is the fallback because it is column 0, the same column _index starts at.
            return "en";
        }

        /// <summary>
        /// Returns the text for key in the current language by reading column _index of the key's
        /// row. An unknown key is returned unchanged, so a misspelled key shows up on screen as the
        /// key itself instead of throwing, while a null key makes Dictionary.TryGetValue throw
        /// ArgumentNullException. Example: with Language "es", Get("save") returns "GUARDAR", and
        /// Get("sav") returns "sav". Every getter, Format, LocateError and ServerError read text
        /// through here, so this one lookup decides both the language and the missing-key behaviour
        /// for all of them.
        /// </summary>
        public string Get(string key)
        {
            // Filled by TryGetValue through out; it stays null when the key is absent, and that
            // path returns before row is read.
            string[] row;
            // Keys are matched with the dictionary's default comparer, which for strings is
            // ordinal and case-sensitive, so "Save" does not find the "save" row.
            if (!Map.TryGetValue(key, out row)) return key;
            // Stays in range because the static constructor has already checked every row's length
            // against Codes and _index only ever holds an index from Codes. Example: with _index
            // 4, Get("play") returns the fifth entry, "ИГРАТЬ".
            return row[_index];
        }

        // Status lines that carry a number or a path use .NET format strings, so
        // the argument order can change with the language without touching code.
        public string Format(string key, params object[] args)
        {
            // Looks up the pattern with Get, so an unknown key yields the key text, and any
            // arguments are then dropped because that text has no placeholders. Placeholders such
            // as {0} and {1} are filled using Culture, so a number argument follows the language's
            // separators: a double 1234.5 becomes "1234.5" in en-GB and "1234,5" in de-DE.
            string pattern = Get(key);
            // With no arguments the pattern is returned as it is, so text containing braces is
            // never parsed. With arguments, string.Format throws FormatException when the pattern
            // names an index beyond those supplied, for example updateRequiredDetail, which uses
            // {0} and {1}, given only one value; extra arguments are ignored. A null array passed
            // explicitly in place of the params list fails on args.Length before formatting
            // starts.
            return args.Length > 0 ? string.Format(Culture, pattern, args) : pattern;
        }

        // Maps a folder error to the words shown for the language in use.
        public string LocateError(string error)
        {
            // Translates a folder-selection error by exact, case-sensitive comparison with the
            // English sentences of errFolderMissing, errSteamExe and errNoGame, so each string
            // here must stay identical, character for character, to the English column of its row
            // and to the text the caller passes in. Each match returns the current language's
            // version of that row; for example, with Language "de", "That folder doesn't exist."
            // returns "Dieser Ordner existiert nicht.".
            if (error == "That folder doesn't exist.") return Get("errFolderMissing");
            // The dash in this sentence is part of the comparison, so a plain hyphen in the input
            // would not match. A match picks the key by platform rather than echoing the same row:
            // errSteamExe when Core.OperatingSystem.IsWindows() returns true, otherwise
            // errSteamUnix.
            if (error == "Select your Steam folder — the one that contains steam.exe.")
                return Get(DraveVel.Core.OperatingSystem.IsWindows() ? "errSteamExe" : "errSteamUnix");
            // Mapped straight to errNoGame, whose English column is this same sentence.
            if (error == "Steam is there, but Bannerlord isn't installed in its libraries. Install the game on Steam, then select the folder again.") return Get("errNoGame");
            // Checked after the exact matches; since none of those sentences is empty, the order
            // does not change the result. Null or empty always maps to errSteamExe, without the
            // platform choice made for the matched sentence above.
            if (string.IsNullOrEmpty(error)) return Get("errSteamExe");
            // Any other text is returned unchanged and untranslated; nothing in this method throws
            // on unexpected input.
            return error;
        }

        // Maps an add-server error to the words for the language in use.
        public string ServerError(string error)
        {
            // Translates an add-server validation error with the same exact-match scheme as
            // LocateError: each English sentence checked here equals the English column of the row
            // it maps to, errName through errPassword, so changing either side alone stops the
            // translation. Example: with Language "fr", "Enter the server port." returns "Saisis
            // le port du serveur.".
            if (error == "Give the server a name, up to 80 characters.") return Get("errName");
            // The example addresses in this sentence are part of the compared text, and the
            // errAddress row carries the same examples in every language.
            if (error == "Enter the server address, like 1.2.3.4 or 1.2.3.4:7210.") return Get("errAddress");
            // errPort is for an empty port and is kept apart from errPortRange for an out-of-range
            // one; each needs its own exact sentence.
            if (error == "Enter the server port.") return Get("errPort");
            // The 1 to 65535 range is only part of the message text being compared here; no port
            // is parsed or checked in this class.
            if (error == "The port has to be a number from 1 to 65535.") return Get("errPortRange");
            // The comparison is exact, so trailing spaces or a different apostrophe in the input
            // leave this sentence untranslated.
            if (error == "The address and the port don't match.") return Get("errPortMismatch");
            // Only the full sentence matches, not a prefix of it.
            if (error == "The password is too long.") return Get("errPassword");
            // Null or empty falls back to the general serverAddFail message; as in LocateError
            // this check comes last, but no mapped sentence is empty.
            if (string.IsNullOrEmpty(error)) return Get("serverAddFail");
            // Unmatched text passes through in whatever language it already has.
            return error;
        }

        // One row per key, five entries long: en, es, fr, de, ru.
        private static readonly Dictionary<string, string[]> Map = new Dictionary<string, string[]>
        {
            { "launcherSubtitle", new[] { "MODPACK LAUNCHER", "LANZADOR DEL MODPACK", "LANCEUR DU MODPACK", "MODPACK-STARTER", "ЛАУНЧЕР МОДПАКА" } },
            { "modpack", new[] { "MODPACK", "MODPACK", "MODPACK", "MODPACK", "МОДПАК" } },
            { "servers", new[] { "SERVERS", "SERVIDORES", "SERVEURS", "SERVER", "СЕРВЕРЫ" } },
            { "settings", new[] { "SETTINGS", "AJUSTES", "RÉGLAGES", "EINSTELLUNGEN", "НАСТРОЙКИ" } },
            { "minimize", new[] { "Minimize", "Minimizar", "Réduire", "Minimieren", "Свернуть" } },
            { "close", new[] { "Close", "Cerrar", "Fermer", "Schließen", "Закрыть" } },
            { "steam", new[] { "STEAM", "STEAM", "STEAM", "STEAM", "STEAM" } },
            { "changeFolder", new[] { "CHANGE FOLDER", "CAMBIAR CARPETA", "CHANGER DE DOSSIER", "ORDNER ÄNDERN", "СМЕНИТЬ ПАПКУ" } },
            { "bannerlord", new[] { "BANNERLORD", "BANNERLORD", "BANNERLORD", "BANNERLORD", "BANNERLORD" } },
            { "unpacksInto", new[] { "UNPACKS INTO", "SE DESCOMPRIME EN", "SE DÉCOMPRESSE DANS", "WIRD ENTPACKT NACH", "РАСПАКОВКА В" } },
            { "lastUpdated", new[] { "LAST UPDATED", "ÚLTIMA ACTUALIZACIÓN", "DERNIÈRE MISE À JOUR", "ZULETZT AKTUALISIERT", "ОБНОВЛЕНО" } },
            { "launchWith", new[] { "LAUNCH WITH", "INICIAR CON", "LANCER AVEC", "STARTEN MIT", "ЗАПУСК С" } },
            { "installed", new[] { "INSTALLED", "INSTALADO", "INSTALLÉ", "INSTALLIERT", "УСТАНОВЛЕНО" } },
            { "live", new[] { "LIVE", "EN VIVO", "EN LIGNE", "LIVE", "В СЕТИ" } },
            { "upToDate", new[] { "You're on the live version", "Estás en la versión en vivo", "Tu es sur la version en ligne", "Du bist auf der Live-Version", "У тебя живая версия" } },
            { "patchNotes", new[] { "PATCH NOTES", "NOTAS DEL PARCHE", "NOTES DE PATCH", "PATCHNOTES", "ЗАМЕТКИ ПАТЧА" } },
            { "website", new[] { "Check out our website:", "Visita nuestra web:", "Voir notre site :", "Unsere Website:", "Наш сайт:" } },
            { "statusReady", new[] { "READY", "LISTO", "PRÊT", "BEREIT", "ГОТОВО" } },
            { "statusAction", new[] { "ACTION NEEDED", "HACE FALTA ACCIÓN", "ACTION REQUISE", "HANDLUNG NÖTIG", "НУЖНО ДЕЙСТВИЕ" } },
            { "statusBlocked", new[] { "BLOCKED", "BLOQUEADO", "BLOQUÉ", "BLOCKIERT", "ЗАБЛОКИРОВАНО" } },
            { "statusWorking", new[] { "WORKING", "EN CURSO", "EN COURS", "LÄUFT", "ИДЁТ" } },
            { "working", new[] { "Working", "Trabajando", "Patientez", "Moment", "Секунду" } },
            { "workingDetail", new[] { "Hang on a moment.", "Un momento.", "Un instant.", "Einen Moment.", "Секунду." } },
            { "selectSteam", new[] { "Select your Steam folder", "Elige tu carpeta de Steam", "Choisis ton dossier Steam", "Wähle deinen Steam-Ordner", "Укажи папку Steam" } },
            { "selectSteamDetail", new[] { "We'll find Bannerlord and unpack CI Modpack into its Modules folder, or into the Steam Workshop folder if you already have it there.", "Buscaremos Bannerlord y descomprimiremos CI Modpack en su carpeta Modules, o en la de Steam Workshop si ya lo tienes ahí.", "Nous trouverons Bannerlord et décompresserons CI Modpack dans son dossier Modules, ou dans le Workshop Steam s'il y est déjà.", "Wir finden Bannerlord und entpacken CI Modpack in den Modules-Ordner, oder in den Steam-Workshop-Ordner, falls es dort schon liegt.", "Мы найдём Bannerlord и распакуем CI Modpack в папку Modules или в папку Steam Workshop, если модпак уже там." } },
            { "feedMissing", new[] { "Modpack feed is missing", "Falta la fuente del modpack", "Le flux du modpack est absent", "Der Modpack-Feed fehlt", "Нет адреса модпака" } },
            { "feedMissingDetail", new[] { "This build has no modpack address.", "Esta versión no tiene dirección del modpack.", "Cette version n'a pas d'adresse de modpack.", "Dieser Build hat keine Modpack-Adresse.", "В этой сборке нет адреса модпака." } },
            { "checking", new[] { "Checking the live modpack", "Comprobando el modpack en vivo", "Vérification du modpack en ligne", "Live-Modpack wird geprüft", "Проверяем живой модпак" } },
            { "checkingDetail", new[] { "Comparing this PC with the current version.", "Comparando este PC con la versión actual.", "Comparaison de ce PC avec la version actuelle.", "Dieser PC wird mit der aktuellen Version verglichen.", "Сравниваем этот ПК с текущей версией." } },
            { "offline", new[] { "Can't reach the modpack feed", "No se alcanza la fuente del modpack", "Impossible de joindre le flux", "Der Modpack-Feed ist nicht erreichbar", "Не удаётся связаться с модпаком" } },
            { "offlineFallback", new[] { "Check the connection and try again.", "Revisa la conexión e inténtalo de nuevo.", "Vérifie la connexion et réessaie.", "Prüfe die Verbindung und versuche es erneut.", "Проверь соединение и попробуй снова." } },
            { "filesChangedOffline", new[] { "Modpack files changed", "Los archivos del modpack cambiaron", "Les fichiers du modpack ont changé", "Modpack-Dateien haben sich geändert", "Файлы модпака изменились" } },
            { "filesChangedOfflineDetail", new[] { "The feed didn't answer, and the local files don't match the last install.", "La fuente no respondió y los archivos locales no coinciden con la última instalación.", "Le flux n'a pas répondu et les fichiers locaux ne correspondent pas à la dernière installation.", "Der Feed hat nicht geantwortet und die lokalen Dateien passen nicht zur letzten Installation.", "Сервер не ответил, а локальные файлы не совпадают с последней установкой." } },
            { "readyOffline", new[] { "Ready to play", "Listo para jugar", "Prêt à jouer", "Bereit zum Spielen", "Можно играть" } },
            { "readyOfflineDetail", new[] { "The feed didn't answer. This PC is still on {0}.", "La fuente no respondió. Este PC sigue en {0}.", "Le flux n'a pas répondu. Ce PC est encore en {0}.", "Der Feed hat nicht geantwortet. Dieser PC ist noch auf {0}.", "Сервер не ответил. На этом ПК всё ещё {0}." } },
            { "notInstalled", new[] { "Modpack not installed", "Modpack no instalado", "Modpack non installé", "Modpack nicht installiert", "Модпак не установлен" } },
            { "notInstalledDetail", new[] { "Download {0} into the Modules folder, or into the Steam Workshop folder if CI Modpack is already there.", "Descarga {0} en la carpeta Modules, o en la de Steam Workshop si CI Modpack ya está ahí.", "Télécharge {0} dans le dossier Modules, ou dans le Workshop Steam si CI Modpack y est déjà.", "Lade {0} in den Modules-Ordner, oder in den Steam-Workshop-Ordner, falls CI Modpack dort schon liegt.", "Скачай {0} в папку Modules или в папку Steam Workshop, если CI Modpack уже там." } },
            { "updateRequired", new[] { "Update required", "Actualización necesaria", "Mise à jour requise", "Update erforderlich", "Нужно обновление" } },
            { "updateRequiredDetail", new[] { "You have {0}. Live is {1}. Update before you join.", "Tienes {0}. En vivo está {1}. Actualiza antes de unirte.", "Tu as {0}. En ligne : {1}. Mets à jour avant de rejoindre.", "Du hast {0}. Live ist {1}. Aktualisiere, bevor du beitrittst.", "У тебя {0}. Сейчас в сети {1}. Обновись перед входом." } },
            { "filesChanged", new[] { "Files don't match", "Los archivos no coinciden", "Les fichiers ne correspondent pas", "Dateien stimmen nicht überein", "Файлы не совпадают" } },
            { "filesChangedDetail", new[] { "Something in the modpack folder changed. Repair it before you join.", "Algo cambió en la carpeta del modpack. Repáralo antes de unirte.", "Quelque chose a changé dans le dossier du modpack. Répare-le avant de rejoindre.", "Im Modpack-Ordner hat sich etwas geändert. Repariere es, bevor du beitrittst.", "В папке модпака что-то изменилось. Почини перед входом." } },
            { "starting", new[] { "Bannerlord is starting", "Bannerlord se está abriendo", "Bannerlord démarre", "Bannerlord startet", "Bannerlord запускается" } },
            { "startingDetail", new[] { "Join from the multiplayer list. Close the game before updating the modpack.", "Únete desde la lista multijugador. Cierra el juego antes de actualizar el modpack.", "Rejoins depuis la liste multijoueur. Ferme le jeu avant de mettre à jour le modpack.", "Tritt über die Mehrspielerliste bei. Schließe das Spiel, bevor du das Modpack aktualisierst.", "Заходи из списка мультиплеера. Закрой игру перед обновлением модпака." } },
            { "gameOpen", new[] { "Bannerlord is open", "Bannerlord está abierto", "Bannerlord est ouvert", "Bannerlord ist geöffnet", "Bannerlord открыт" } },
            { "gameOpenDetail", new[] { "Close it before launching again.", "Ciérralo antes de volver a iniciar.", "Ferme-le avant de relancer.", "Schließe es, bevor du erneut startest.", "Закрой его перед новым запуском." } },
            { "ready", new[] { "Ready to play", "Listo para jugar", "Prêt à jouer", "Bereit zum Spielen", "Можно играть" } },
            { "readyDetail", new[] { "Your modpack matches {0}. You can join.", "Tu modpack coincide con {0}. Puedes unirte.", "Ton modpack correspond à {0}. Tu peux rejoindre.", "Dein Modpack entspricht {0}. Du kannst beitreten.", "Твой модпак совпадает с {0}. Можно заходить." } },
            { "play", new[] { "PLAY", "JUGAR", "JOUER", "SPIELEN", "ИГРАТЬ" } },
            { "download", new[] { "DOWNLOAD", "DESCARGAR", "TÉLÉCHARGER", "HERUNTERLADEN", "СКАЧАТЬ" } },
            { "update", new[] { "UPDATE", "ACTUALIZAR", "METTRE À JOUR", "AKTUALISIEREN", "ОБНОВИТЬ" } },
            { "repair", new[] { "REPAIR", "REPARAR", "RÉPARER", "REPARIEREN", "ПОЧИНИТЬ" } },
            { "selectSteamBtn", new[] { "SELECT STEAM", "ELEGIR STEAM", "CHOISIR STEAM", "STEAM WÄHLEN", "ВЫБРАТЬ STEAM" } },
            { "retry", new[] { "RETRY", "REINTENTAR", "RÉESSAYER", "ERNEUT", "ПОВТОРИТЬ" } },
            { "pleaseWait", new[] { "PLEASE WAIT", "ESPERA", "PATIENTE", "BITTE WARTEN", "ПОДОЖДИ" } },
            { "cancel", new[] { "CANCEL", "CANCELAR", "ANNULER", "ABBRECHEN", "ОТМЕНА" } },
            { "save", new[] { "SAVE", "GUARDAR", "ENREGISTRER", "SPEICHERN", "СОХРАНИТЬ" } },
            { "downloading", new[] { "Downloading", "Descargando", "Téléchargement", "Wird geladen", "Скачивание" } },
            { "checkingFiles", new[] { "Checking your files", "Comprobando tus archivos", "Vérification de tes fichiers", "Dateien werden geprüft", "Проверяем файлы" } },
            { "cleaning", new[] { "Cleaning up", "Limpiando", "Nettoyage", "Aufräumen", "Очистка" } },
            { "unpackingWorkshop", new[] { "Unpacking into the Workshop folder", "Descomprimiendo en la carpeta de Workshop", "Décompression dans le dossier Workshop", "Entpacken in den Workshop-Ordner", "Распаковка в папку Workshop" } },
            { "unpackingModules", new[] { "Unpacking into Modules", "Descomprimiendo en Modules", "Décompression dans Modules", "Entpacken nach Modules", "Распаковка в Modules" } },
            { "copying", new[] { "Copying into the game folder", "Copiando a la carpeta del juego", "Copie dans le dossier du jeu", "Kopieren in den Spielordner", "Копирование в папку игры" } },
            { "removingOld", new[] { "Removing old files", "Quitando archivos viejos", "Suppression des anciens fichiers", "Alte Dateien werden entfernt", "Удаляем старые файлы" } },
            { "closingGame", new[] { "Closing Bannerlord", "Cerrando Bannerlord", "Fermeture de Bannerlord", "Bannerlord wird geschlossen", "Закрываем Bannerlord" } },
            { "closingGameDetail", new[] { "Steam still has the game open. Closing it, then updating the modpack.", "Steam todavía tiene el juego abierto. Lo cerramos y luego actualizamos el modpack.", "Steam a encore le jeu ouvert. Fermeture, puis mise à jour du modpack.", "Steam hat das Spiel noch offen. Es wird geschlossen, danach wird das Modpack aktualisiert.", "Steam ещё держит игру открытой. Закрываем её и обновляем модпак." } },
            { "startingGame", new[] { "Starting Bannerlord", "Iniciando Bannerlord", "Lancement de Bannerlord", "Bannerlord wird gestartet", "Запуск Bannerlord" } },
            { "startingPlayDetail", new[] { "Opening multiplayer with the CI modpack.", "Abriendo el multijugador con el modpack de CI.", "Ouverture du multijoueur avec le modpack CI.", "Mehrspieler wird mit dem CI-Modpack geöffnet.", "Открываем мультиплеер с модпаком CI." } },
            { "startingJoinDetail", new[] { "Opening multiplayer and joining {0}.", "Abriendo el multijugador y uniéndote a {0}.", "Ouverture du multijoueur et connexion à {0}.", "Mehrspieler wird geöffnet und {0} beigetreten.", "Открываем мультиплеер и заходим на {0}." } },
            { "playLocked", new[] { "Play stays locked until this install matches the feed.", "Jugar sigue bloqueado hasta que esta instalación coincida con la fuente.", "Jouer reste bloqué tant que cette installation ne correspond pas au flux.", "Spielen bleibt gesperrt, bis diese Installation zum Feed passt.", "Играть нельзя, пока установка не совпадёт с сервером." } },
            { "joinLocked", new[] { "Join stays locked until this install matches the feed.", "Unirse sigue bloqueado hasta que esta instalación coincida con la fuente.", "Rejoindre reste bloqué tant que cette installation ne correspond pas au flux.", "Beitreten bleibt gesperrt, bis diese Installation zum Feed passt.", "Войти нельзя, пока установка не совпадёт с сервером." } },
            { "startedPlayDetail", new[] { "Join from the multiplayer list. This modpack matches {0}.", "Únete desde la lista multijugador. Este modpack coincide con {0}.", "Rejoins depuis la liste multijoueur. Ce modpack correspond à {0}.", "Tritt über die Mehrspielerliste bei. Dieses Modpack entspricht {0}.", "Заходи из списка мультиплеера. Этот модпак совпадает с {0}." } },
            { "startedJoinDetail", new[] { "Bannerlord is joining {0}. This modpack matches {1}.", "Bannerlord se está uniendo a {0}. Este modpack coincide con {1}.", "Bannerlord rejoint {0}. Ce modpack correspond à {1}.", "Bannerlord tritt {0} bei. Dieses Modpack entspricht {1}.", "Bannerlord заходит на {0}. Этот модпак совпадает с {1}." } },
            { "gameClosed", new[] { "Bannerlord closed straight away. Open Steam, then press Play again.", "Bannerlord se cerró al momento. Abre Steam y pulsa Jugar otra vez.", "Bannerlord s'est fermé tout de suite. Ouvre Steam, puis appuie de nouveau sur Jouer.", "Bannerlord wurde sofort geschlossen. Öffne Steam und drücke erneut Spielen.", "Bannerlord сразу закрылся. Открой Steam и нажми Играть ещё раз." } },
            { "workshopStill", new[] { "The Workshop folder still shows {0}. Exit Steam completely, then update again.", "La carpeta de Workshop todavía muestra {0}. Cierra Steam por completo y actualiza otra vez.", "Le dossier Workshop affiche encore {0}. Quitte Steam complètement, puis mets à jour de nouveau.", "Der Workshop-Ordner zeigt noch {0}. Beende Steam vollständig und aktualisiere erneut.", "В папке Workshop всё ещё {0}. Полностью закрой Steam и обнови снова." } },
            { "noModpack", new[] { "no modpack", "ningún modpack", "aucun modpack", "kein Modpack", "нет модпака" } },
            { "cancelled", new[] { "Cancelled.", "Cancelado.", "Annulé.", "Abgebrochen.", "Отменено." } },
            { "feedTimeout", new[] { "The feed took too long to answer.", "La fuente tardó demasiado en responder.", "Le flux a mis trop de temps à répondre.", "Der Feed hat zu lange nicht geantwortet.", "Сервер слишком долго не отвечал." } },
            { "downloadFailed", new[] { "Couldn't download the modpack. {0}", "No se pudo descargar el modpack. {0}", "Impossible de télécharger le modpack. {0}", "Das Modpack konnte nicht geladen werden. {0}", "Не удалось скачать модпак. {0}" } },
            { "folderLocked", new[] { "Bannerlord still has the Workshop folder open. Close the game in Steam, then update again.", "Bannerlord todavía tiene abierta la carpeta de Workshop. Cierra el juego en Steam y actualiza otra vez.", "Bannerlord a encore le dossier Workshop ouvert. Ferme le jeu dans Steam, puis mets à jour de nouveau.", "Bannerlord hat den Workshop-Ordner noch offen. Schließe das Spiel in Steam und aktualisiere erneut.", "Bannerlord всё ещё держит папку Workshop. Закрой игру в Steam и обнови снова." } },
            { "timeLeft", new[] { " · {0} left", " · quedan {0}", " · reste {0}", " · noch {0}", " · осталось {0}" } },
            { "notSelected", new[] { "Not selected", "No seleccionado", "Non sélectionné", "Nicht ausgewählt", "Не выбрано" } },
            { "notInstalledShort", new[] { "Not installed", "No instalado", "Non installé", "Nicht installiert", "Не установлен" } },
            { "selectSteamFirst", new[] { "Select Steam first", "Elige Steam primero", "Choisis d'abord Steam", "Zuerst Steam wählen", "Сначала выбери Steam" } },
            { "foundTick", new[] { "Bannerlord found. Tick any other mods to launch with CI Modpack.", "Bannerlord encontrado. Marca otros mods para iniciarlos con CI Modpack.", "Bannerlord trouvé. Coche d'autres mods pour les lancer avec CI Modpack.", "Bannerlord gefunden. Hake weitere Mods an, um sie mit CI Modpack zu starten.", "Bannerlord найден. Отметь другие моды, чтобы запустить их вместе с CI Modpack." } },
            { "foundWorkshopPending", new[] { "Bannerlord found. CI Modpack will unpack into the Steam Workshop folder.", "Bannerlord encontrado. CI Modpack se descomprimirá en la carpeta de Steam Workshop.", "Bannerlord trouvé. CI Modpack sera décompressé dans le dossier Workshop Steam.", "Bannerlord gefunden. CI Modpack wird in den Steam-Workshop-Ordner entpackt.", "Bannerlord найден. CI Modpack распакуется в папку Steam Workshop." } },
            { "foundNotInstalled", new[] { "Bannerlord found. CI Modpack is not installed yet.", "Bannerlord encontrado. CI Modpack todavía no está instalado.", "Bannerlord trouvé. CI Modpack n'est pas encore installé.", "Bannerlord gefunden. CI Modpack ist noch nicht installiert.", "Bannerlord найден. CI Modpack ещё не установлен." } },
            { "keepTop", new[] { "Keep at the top", "Fijar arriba", "Garder en haut", "Oben halten", "Держать сверху" } },
            { "removeTop", new[] { "Remove from the top", "Quitar de arriba", "Retirer du haut", "Von oben entfernen", "Убрать сверху" } },
            { "serversTitle", new[] { "Servers", "Servidores", "Serveurs", "Server", "Серверы" } },
            { "refresh", new[] { "REFRESH", "ACTUALIZAR", "ACTUALISER", "AKTUALISIEREN", "ОБНОВИТЬ" } },
            { "addServer", new[] { "ADD A SERVER", "AÑADIR UN SERVIDOR", "AJOUTER UN SERVEUR", "SERVER HINZUFÜGEN", "ДОБАВИТЬ СЕРВЕР" } },
            { "namePh", new[] { "Name", "Nombre", "Nom", "Name", "Имя" } },
            { "addressPh", new[] { "Address", "Dirección", "Adresse", "Adresse", "Адрес" } },
            { "portPh", new[] { "Port", "Puerto", "Port", "Port", "Порт" } },
            { "passwordPh", new[] { "Password, if it has one", "Contraseña, si tiene", "Mot de passe, s'il y en a un", "Passwort, falls vorhanden", "Пароль, если есть" } },
            { "add", new[] { "ADD", "AÑADIR", "AJOUTER", "HINZUFÜGEN", "ДОБАВИТЬ" } },
            { "join", new[] { "JOIN", "UNIRSE", "REJOINDRE", "BEITRETEN", "ВОЙТИ" } },
            { "selectServer", new[] { "Select a server.", "Elige un servidor.", "Choisis un serveur.", "Wähle einen Server.", "Выбери сервер." } },
            { "passwordLabel", new[] { "PASSWORD", "CONTRASEÑA", "MOT DE PASSE", "PASSWORT", "ПАРОЛЬ" } },
            { "passwordHint", new[] { "Leave empty if the server is open", "Déjalo vacío si el servidor es abierto", "Laisse vide si le serveur est ouvert", "Leer lassen, wenn der Server offen ist", "Оставь пустым, если сервер открыт" } },
            { "remove", new[] { "REMOVE", "QUITAR", "RETIRER", "ENTFERNEN", "УДАЛИТЬ" } },
            { "joinSelect", new[] { "Select a server. Bannerlord opens straight into it.", "Elige un servidor. Bannerlord se abre directamente en él.", "Choisis un serveur. Bannerlord s'ouvre directement dessus.", "Wähle einen Server. Bannerlord öffnet sich direkt dort.", "Выбери сервер. Bannerlord откроется сразу на нём." } },
            { "joinOffline", new[] { "{0} is offline. It has to be running before Bannerlord can join it.", "{0} está desconectado. Tiene que estar en marcha para que Bannerlord pueda unirse.", "{0} est hors ligne. Il doit tourner avant que Bannerlord puisse le rejoindre.", "{0} ist offline. Er muss laufen, bevor Bannerlord beitreten kann.", "{0} не в сети. Он должен работать, чтобы Bannerlord мог зайти." } },
            { "joinGoes", new[] { "Bannerlord opens in multiplayer and joins {0} through the lobby.", "Bannerlord abre el multijugador y se une a {0} por el lobby.", "Bannerlord ouvre le multijoueur et rejoint {0} via le lobby.", "Bannerlord öffnet den Mehrspieler und tritt {0} über die Lobby bei.", "Bannerlord открывает мультиплеер и заходит на {0} через лобби." } },
            { "serversPending", new[] { "The server list loads when you open Servers.", "La lista de servidores se carga al abrir Servidores.", "La liste des serveurs se charge quand tu ouvres Serveurs.", "Die Serverliste lädt, wenn du Server öffnest.", "Список серверов загрузится, когда откроешь Серверы." } },
            { "serversFail", new[] { "Couldn't read the CI server list.", "No se pudo leer la lista de servidores de CI.", "Impossible de lire la liste des serveurs CI.", "Die CI-Serverliste konnte nicht gelesen werden.", "Не удалось прочитать список серверов CI." } },
            { "serversFailDetail", new[] { "Couldn't read the CI server list. {0}", "No se pudo leer la lista de servidores de CI. {0}", "Impossible de lire la liste des serveurs CI. {0}", "Die CI-Serverliste konnte nicht gelesen werden. {0}", "Не удалось прочитать список серверов CI. {0}" } },
            { "serversEmpty", new[] { "The CI site has no servers yet. Add an address below.", "La web de CI todavía no tiene servidores. Añade una dirección abajo.", "Le site CI n'a pas encore de serveurs. Ajoute une adresse ci-dessous.", "Die CI-Seite hat noch keine Server. Füge unten eine Adresse hinzu.", "На сайте CI пока нет серверов. Добавь адрес ниже." } },
            { "serversOnline", new[] { "{0} online of {1} CI servers.", "{0} en línea de {1} servidores de CI.", "{0} en ligne sur {1} serveurs CI.", "{0} online von {1} CI-Servern.", "{0} в сети из {1} серверов CI." } },
            { "serversAdded", new[] { "{0} added on this PC.", "{0} añadidos en este PC.", "{0} ajoutés sur ce PC.", "{0} auf diesem PC hinzugefügt.", "{0} добавлено на этом ПК." } },
            { "serverExists", new[] { "That server is already in the list.", "Ese servidor ya está en la lista.", "Ce serveur est déjà dans la liste.", "Dieser Server ist schon in der Liste.", "Этот сервер уже в списке." } },
            { "serverAddFail", new[] { "That server could not be added.", "No se pudo añadir ese servidor.", "Ce serveur n'a pas pu être ajouté.", "Dieser Server konnte nicht hinzugefügt werden.", "Не удалось добавить этот сервер." } },
            { "added", new[] { "ADDED", "AÑADIDO", "AJOUTÉ", "HINZU", "ДОБАВЛЕН" } },
            { "offlineBadge", new[] { "OFFLINE", "DESCONECTADO", "HORS LIGNE", "OFFLINE", "НЕ В СЕТИ" } },
            { "feedBadge", new[] { "FEED", "FUENTE", "FLUX", "FEED", "ЛЕНТА" } },
            { "onlineWord", new[] { "Online", "En línea", "En ligne", "Online", "В сети" } },
            { "offlineWord", new[] { "Offline", "Desconectado", "Hors ligne", "Offline", "Не в сети" } },
            { "playing", new[] { "{0} playing", "{0} jugando", "{0} en jeu", "{0} spielen", "{0} играют" } },
            { "settingsTitle", new[] { "Settings", "Ajustes", "Réglages", "Einstellungen", "Настройки" } },
            { "settingsLead", new[] { "Game folder, downloads, and admin tools.", "Carpeta del juego, descargas y herramientas de admin.", "Dossier du jeu, téléchargements et outils d'admin.", "Spielordner, Downloads und Admin-Werkzeuge.", "Папка игры, загрузки и инструменты админа." } },
            { "steamFolder", new[] { "STEAM FOLDER", "CARPETA DE STEAM", "DOSSIER STEAM", "STEAM-ORDNER", "ПАПКА STEAM" } },
            { "browse", new[] { "BROWSE", "EXAMINAR", "PARCOURIR", "DURCHSUCHEN", "ОБЗОР" } },
            { "steamHelp", new[] { "The folder that contains steam.exe. Bannerlord can sit on another drive; the launcher follows Steam's library list and unpacks into its Modules folder.", "La carpeta que contiene steam.exe. Bannerlord puede estar en otro disco; el lanzador sigue las bibliotecas de Steam y descomprime en su carpeta Modules.", "Le dossier qui contient steam.exe. Bannerlord peut être sur un autre disque ; le lanceur suit les bibliothèques Steam et décompresse dans son dossier Modules.", "Der Ordner mit steam.exe. Bannerlord kann auf einem anderen Laufwerk liegen; der Launcher folgt Steams Bibliotheken und entpackt in den Modules-Ordner.", "Папка, где лежит steam.exe. Bannerlord может быть на другом диске; лаунчер смотрит библиотеки Steam и распаковывает в папку Modules." } },
            { "steamHelpLinux", new[] { "The folder that contains steam.sh. It is usually Home/.steam/steam or Home/.local/share/Steam. Bannerlord can sit on another drive; the launcher follows Steam's library list.", "La carpeta que contiene steam.sh. Suele ser Home/.steam/steam o Home/.local/share/Steam. Bannerlord puede estar en otro disco; el lanzador sigue las bibliotecas de Steam.", "Le dossier qui contient steam.sh. En général Home/.steam/steam ou Home/.local/share/Steam. Bannerlord peut être sur un autre disque ; le lanceur suit les bibliothèques Steam.", "Der Ordner mit steam.sh. Meist Home/.steam/steam oder Home/.local/share/Steam. Bannerlord kann auf einem anderen Laufwerk liegen; der Launcher folgt Steams Bibliotheken.", "Папка со steam.sh. Обычно это Home/.steam/steam или Home/.local/share/Steam. Bannerlord может быть на другом диске; лаунчер смотрит библиотеки Steam." } },
            { "steamHelpMac", new[] { "On a Mac this is usually Home/Library/Application Support/Steam. Bannerlord has no Mac version: if you play through CrossOver, choose the Steam folder inside that bottle, the one with steam.exe.", "En un Mac suele ser Home/Library/Application Support/Steam. Bannerlord no tiene versión para Mac: si juegas con CrossOver, elige la carpeta de Steam dentro de esa botella, la que tiene steam.exe.", "Sur un Mac, c'est en général Home/Library/Application Support/Steam. Bannerlord n'a pas de version Mac : si tu joues avec CrossOver, choisis le dossier Steam dans cette bouteille, celui qui contient steam.exe.", "Auf einem Mac ist das meist Home/Library/Application Support/Steam. Bannerlord hat keine Mac-Version: wenn du über CrossOver spielst, wähle den Steam-Ordner in dieser Bottle, den mit steam.exe.", "На Mac это обычно Home/Library/Application Support/Steam. У Bannerlord нет версии для Mac: если играешь через CrossOver, выбери папку Steam внутри этой бутылки, ту, где steam.exe." } },
            { "downloads", new[] { "DOWNLOADS", "DESCARGAS", "TÉLÉCHARGEMENTS", "DOWNLOADS", "ЗАГРУЗКИ" } },
            { "parallel", new[] { "{0} parallel downloads", "{0} descargas en paralelo", "{0} téléchargements en parallèle", "{0} parallele Downloads", "{0} параллельных загрузок" } },
            { "requireCheck", new[] { "Require a live version check before Play", "Exigir una comprobación de la versión en vivo antes de Jugar", "Exiger une vérification de la version en ligne avant Jouer", "Live-Versionsprüfung vor dem Spielen verlangen", "Проверять живую версию перед игрой" } },
            { "requireHelp", new[] { "Leave this on. Turn it off only when the feed is down and you already have the right pack.", "Déjalo activado. Apágalo solo si la fuente está caída y ya tienes el pack correcto.", "Laisse ceci activé. Coupe-le seulement si le flux est en panne et que tu as déjà le bon pack.", "Lass das an. Schalte es nur aus, wenn der Feed down ist und du schon das richtige Pack hast.", "Оставь включённым. Выключай только если сервер лежит и нужный пак уже стоит." } },
            { "admin", new[] { "ADMIN", "ADMIN", "ADMIN", "ADMIN", "АДМИН" } },
            { "adminPasswordPh", new[] { "Admin password", "Contraseña de admin", "Mot de passe admin", "Admin-Passwort", "Пароль админа" } },
            { "logIn", new[] { "LOG IN", "ENTRAR", "CONNEXION", "ANMELDEN", "ВОЙТИ" } },
            { "badPassword", new[] { "That password is not an admin password.", "Esa contraseña no es de admin.", "Ce mot de passe n'est pas un mot de passe admin.", "Das ist kein Admin-Passwort.", "Это не пароль админа." } },
            { "r2Key", new[] { "R2 ACCESS KEY", "CLAVE DE ACCESO R2", "CLÉ D'ACCÈS R2", "R2-ZUGRIFFSSCHLÜSSEL", "КЛЮЧ ДОСТУПА R2" } },
            { "accessKeyPh", new[] { "Access key id", "Id de la clave", "Id de la clé", "Zugriffsschlüssel-ID", "Идентификатор ключа" } },
            { "r2Secret", new[] { "R2 SECRET", "SECRETO R2", "SECRET R2", "R2-GEHEIMNIS", "СЕКРЕТ R2" } },
            { "secretKeyPh", new[] { "Secret access key", "Clave secreta", "Clé secrète", "Geheimer Schlüssel", "Секретный ключ" } },
            { "saveKey", new[] { "SAVE KEY", "GUARDAR CLAVE", "ENREGISTRER LA CLÉ", "SCHLÜSSEL SPEICHERN", "СОХРАНИТЬ КЛЮЧ" } },
            { "upload", new[] { "UPLOAD MODPACK", "SUBIR MODPACK", "ENVOYER LE MODPACK", "MODPACK HOCHLADEN", "ВЫГРУЗИТЬ МОДПАК" } },
            { "ovhKey", new[] { "OVH ACCESS KEY", "CLAVE DE ACCESO OVH", "CLÉ D'ACCÈS OVH", "OVH-ZUGRIFFSSCHLÜSSEL", "КЛЮЧ ДОСТУПА OVH" } },
            { "ovhSecret", new[] { "OVH SECRET", "SECRETO OVH", "SECRET OVH", "OVH-GEHEIMNIS", "СЕКРЕТ OVH" } },
            { "r2Paste", new[] { "Paste the Cloudflare R2 key and the OVH key once. They stay on this PC and are not put in the launcher players download.", "Pega la clave de Cloudflare R2 y la de OVH una vez. Se quedan en este PC y no van en el lanzador que descargan los jugadores.", "Colle la clé Cloudflare R2 et la clé OVH une fois. Elles restent sur ce PC et ne sont pas mises dans le lanceur que les joueurs téléchargent.", "Füge den Cloudflare-R2-Schlüssel und den OVH-Schlüssel einmal ein. Sie bleiben auf diesem PC und kommen nicht in den Launcher, den Spieler laden.", "Вставь ключ Cloudflare R2 и ключ OVH один раз. Они останутся на этом ПК и не попадут в лаунчер, который качают игроки." } },
            { "r2Replace", new[] { "Cloudflare and OVH keys are already saved on this PC. Paste a new pair only to replace it.", "Las claves de Cloudflare y OVH ya están guardadas en este PC. Pega un par nuevo solo para sustituirlo.", "Les clés Cloudflare et OVH sont déjà enregistrées sur ce PC. Colle une nouvelle paire seulement pour la remplacer.", "Cloudflare- und OVH-Schlüssel sind auf diesem PC schon gespeichert. Füge nur ein neues Paar ein, um sie zu ersetzen.", "Ключи Cloudflare и OVH уже сохранены на этом ПК. Вставляй новую пару только чтобы заменить их." } },
            { "keysPartial", new[] { "One host key is still missing. Paste both the Cloudflare R2 key and the OVH key.", "Falta la clave de un servidor. Pega la clave de Cloudflare R2 y la de OVH.", "Il manque la clé d'un hébergeur. Colle la clé Cloudflare R2 et la clé OVH.", "Ein Host-Schlüssel fehlt noch. Füge den Cloudflare-R2-Schlüssel und den OVH-Schlüssel ein.", "Не хватает ключа одного хоста. Вставь ключ Cloudflare R2 и ключ OVH." } },
            { "r2Saved", new[] { "Cloudflare and OVH keys saved on this PC.", "Claves de Cloudflare y OVH guardadas en este PC.", "Clés Cloudflare et OVH enregistrées sur ce PC.", "Cloudflare- und OVH-Schlüssel auf diesem PC gespeichert.", "Ключи Cloudflare и OVH сохранены на этом ПК." } },
            { "modpackMissing", new[] { "CI Modpack was not found. Save the Steam folder first.", "No se encontró CI Modpack. Guarda primero la carpeta de Steam.", "CI Modpack est introuvable. Enregistre d'abord le dossier Steam.", "CI Modpack wurde nicht gefunden. Speichere zuerst den Steam-Ordner.", "CI Modpack не найден. Сначала сохрани папку Steam." } },
            { "liveFeedNow", new[] { "Live feed is now {0}.", "La fuente en vivo ahora es {0}.", "Le flux en ligne est maintenant {0}.", "Der Live-Feed ist jetzt {0}.", "Живая лента теперь {0}." } },
            { "uploadCancelled", new[] { "Upload cancelled.", "Subida cancelada.", "Envoi annulé.", "Upload abgebrochen.", "Выгрузка отменена." } },
            { "r2NeedBoth", new[] { "Enter the Cloudflare R2 key and the OVH key. They stay on this PC.", "Escribe la clave de Cloudflare R2 y la de OVH. Se quedan en este PC.", "Saisis la clé Cloudflare R2 et la clé OVH. Elles restent sur ce PC.", "Gib den Cloudflare-R2-Schlüssel und den OVH-Schlüssel ein. Sie bleiben auf diesem PC.", "Введи ключ Cloudflare R2 и ключ OVH. Они останутся на этом ПК." } },
            { "errFolderMissing", new[] { "That folder doesn't exist.", "Esa carpeta no existe.", "Ce dossier n'existe pas.", "Dieser Ordner existiert nicht.", "Этой папки нет." } },
            { "errSteamExe", new[] { "Select your Steam folder — the one that contains steam.exe.", "Elige tu carpeta de Steam, la que contiene steam.exe.", "Choisis ton dossier Steam, celui qui contient steam.exe.", "Wähle deinen Steam-Ordner — den mit steam.exe.", "Укажи папку Steam, ту, где лежит steam.exe." } },
            { "errSteamUnix", new[] { "Select your Steam folder. On Linux it contains steam.sh. On a Mac it contains Steam.app, or steam.exe if you use CrossOver.", "Elige tu carpeta de Steam. En Linux contiene steam.sh. En un Mac contiene Steam.app, o steam.exe si usas CrossOver.", "Choisis ton dossier Steam. Sous Linux il contient steam.sh. Sur un Mac il contient Steam.app, ou steam.exe si tu utilises CrossOver.", "Wähle deinen Steam-Ordner. Unter Linux enthält er steam.sh. Auf einem Mac enthält er Steam.app, oder steam.exe mit CrossOver.", "Укажи папку Steam. В Linux в ней лежит steam.sh. На Mac — Steam.app, или steam.exe, если используешь CrossOver." } },
            { "errNoGame", new[] { "Steam is there, but Bannerlord isn't installed in its libraries. Install the game on Steam, then select the folder again.", "Steam está ahí, pero Bannerlord no está en sus bibliotecas. Instala el juego en Steam y vuelve a elegir la carpeta.", "Steam est là, mais Bannerlord n'est pas installé dans ses bibliothèques. Installe le jeu sur Steam, puis choisis de nouveau le dossier.", "Steam ist da, aber Bannerlord ist nicht in den Bibliotheken installiert. Installiere das Spiel in Steam und wähle den Ordner erneut.", "Steam на месте, но Bannerlord не установлен в библиотеках. Поставь игру в Steam и выбери папку снова." } },
            { "errName", new[] { "Give the server a name, up to 80 characters.", "Ponle un nombre al servidor, de hasta 80 caracteres.", "Donne un nom au serveur, 80 caractères au plus.", "Gib dem Server einen Namen, höchstens 80 Zeichen.", "Дай серверу имя, не длиннее 80 символов." } },
            { "errAddress", new[] { "Enter the server address, like 1.2.3.4 or 1.2.3.4:7210.", "Escribe la dirección del servidor, como 1.2.3.4 o 1.2.3.4:7210.", "Saisis l'adresse du serveur, comme 1.2.3.4 ou 1.2.3.4:7210.", "Gib die Serveradresse ein, zum Beispiel 1.2.3.4 oder 1.2.3.4:7210.", "Введи адрес сервера, например 1.2.3.4 или 1.2.3.4:7210." } },
            { "errPort", new[] { "Enter the server port.", "Escribe el puerto del servidor.", "Saisis le port du serveur.", "Gib den Serverport ein.", "Введи порт сервера." } },
            { "errPortRange", new[] { "The port has to be a number from 1 to 65535.", "El puerto tiene que ser un número del 1 al 65535.", "Le port doit être un nombre de 1 à 65535.", "Der Port muss eine Zahl von 1 bis 65535 sein.", "Порт должен быть числом от 1 до 65535." } },
            { "errPortMismatch", new[] { "The address and the port don't match.", "La dirección y el puerto no coinciden.", "L'adresse et le port ne correspondent pas.", "Adresse und Port passen nicht zusammen.", "Адрес и порт не совпадают." } },
            { "errPassword", new[] { "The password is too long.", "La contraseña es demasiado larga.", "Le mot de passe est trop long.", "Das Passwort ist zu lang.", "Пароль слишком длинный." } },
            { "setupTitle", new[] { "Let's find Steam", "Vamos a encontrar Steam", "Trouvons Steam", "Steam finden", "Найдём Steam" } },
            { "setupLead", new[] { "This launcher was downloaded on its own. Point it at the folder where Steam is installed. We'll find Bannerlord from there and install the modpack.", "Este lanzador se descargó por su cuenta. Indica la carpeta donde está instalado Steam. Desde ahí encontraremos Bannerlord e instalaremos el modpack.", "Ce lanceur a été téléchargé tout seul. Indique le dossier où Steam est installé. Nous y trouverons Bannerlord et installerons le modpack.", "Dieser Launcher wurde einzeln heruntergeladen. Zeig auf den Ordner, in dem Steam installiert ist. Dort finden wir Bannerlord und installieren das Modpack.", "Этот лаунчер скачан отдельно. Укажи папку, где установлен Steam. Оттуда мы найдём Bannerlord и поставим модпак." } },
            { "setupWorkshopk", new[] { "Download CI Modpack on Steam", "Descarga CI Modpack en Steam", "Télécharge CI Modpack sur Steam", "Lade CI Modpack auf Steam", "Скачай CI Modpack в Steam" } },
            { "setupWorkshop", new[] { "Get it from Steam first. This launcher updates that copy.", "Consíguelo en Steam primero. Este lanzador actualiza esa copia.", "Prends-le d'abord sur Steam. Ce lanceur met à jour cette copie.", "Hol es zuerst von Steam. Dieser Launcher aktualisiert diese Kopie.", "Сначала возьми его в Steam. Этот лаунчер обновляет эту копию." } },
            { "setupWorkshopLink", new[] { "Open CI Modpack on Steam", "Abrir CI Modpack en Steam", "Ouvrir CI Modpack sur Steam", "CI Modpack auf Steam öffnen", "Открыть CI Modpack в Steam" } },
            { "setupStep1k", new[] { "Open the folder window", "Abre la ventana de carpetas", "Ouvre la fenêtre de dossiers", "Ordnerfenster öffnen", "Открой окно папки" } },
            { "setupStep1", new[] { "Press the gold button. A folder window opens so you can point at Steam.", "Pulsa el botón dorado. Se abre una ventana para que indiques Steam.", "Appuie sur le bouton doré. Une fenêtre s'ouvre pour indiquer Steam.", "Drück den goldenen Knopf. Ein Ordnerfenster öffnet sich, damit du Steam zeigen kannst.", "Нажми золотую кнопку. Откроется окно, чтобы указать Steam." } },
            { "setupStep1Mac", new[] { "Press the gold button. Finder opens so you can point at Steam.", "Pulsa el botón dorado. Se abre Finder para que indiques Steam.", "Appuie sur le bouton doré. Le Finder s'ouvre pour indiquer Steam.", "Drück den goldenen Knopf. Der Finder öffnet sich, damit du Steam zeigen kannst.", "Нажми золотую кнопку. Откроется Finder, чтобы указать Steam." } },
            { "setupStep2k", new[] { "Pick the folder with steam.exe", "Elige la carpeta con steam.exe", "Choisis le dossier avec steam.exe", "Ordner mit steam.exe wählen", "Выбери папку со steam.exe" } },
            { "setupStep2kLinux", new[] { "Pick the folder with steam.sh", "Elige la carpeta con steam.sh", "Choisis le dossier avec steam.sh", "Ordner mit steam.sh wählen", "Выбери папку со steam.sh" } },
            { "setupStep2kMac", new[] { "Pick the Steam folder", "Elige la carpeta de Steam", "Choisis le dossier Steam", "Steam-Ordner wählen", "Выбери папку Steam" } },
            { "setupStep2", new[] { "On most PCs that folder is C:\\Program Files (x86)\\Steam. In the folder window, click the address bar, paste that path, and press Enter. You should see steam.exe in the folder.", "En la mayoría de PCs esa carpeta es C:\\Program Files (x86)\\Steam. En la ventana, pulsa la barra de dirección, pega esa ruta y pulsa Entrar. Debes ver steam.exe en la carpeta.", "Sur la plupart des PC, ce dossier est C:\\Program Files (x86)\\Steam. Dans la fenêtre, clique la barre d'adresse, colle ce chemin et appuie sur Entrée. Tu dois voir steam.exe dans le dossier.", "Auf den meisten PCs ist das C:\\Program Files (x86)\\Steam. Klick in der Adressleiste, füge den Pfad ein und drück Enter. In dem Ordner muss steam.exe liegen.", "На большинстве ПК это C:\\Program Files (x86)\\Steam. В окне нажми строку адреса, вставь путь и нажми Enter. В папке должен быть steam.exe." } },
            { "setupStep2Linux", new[] { "The Steam folder contains steam.sh and a steamapps folder. It is usually Home/.steam/steam or Home/.local/share/Steam. Press Ctrl+H in the folder window if you do not see folders that start with a dot. Do not open steamapps itself.", "La carpeta de Steam contiene steam.sh y una carpeta steamapps. Suele ser Home/.steam/steam o Home/.local/share/Steam. Pulsa Ctrl+H en la ventana si no ves las carpetas que empiezan por un punto. No abras steamapps.", "Le dossier Steam contient steam.sh et un dossier steamapps. En général Home/.steam/steam ou Home/.local/share/Steam. Appuie sur Ctrl+H dans la fenêtre si tu ne vois pas les dossiers qui commencent par un point. N'ouvre pas steamapps.", "Der Steam-Ordner enthält steam.sh und einen Ordner steamapps. Meist Home/.steam/steam oder Home/.local/share/Steam. Drück im Fenster Strg+H, wenn du Ordner mit einem Punkt am Anfang nicht siehst. Öffne nicht steamapps selbst.", "В папке Steam лежат steam.sh и папка steamapps. Обычно это Home/.steam/steam или Home/.local/share/Steam. Нажми Ctrl+H, если не видно папок с точкой в начале. Саму steamapps не открывай." } },
            { "setupStep2Mac", new[] { "In Finder, hold Option and choose Go, then Library. Open Application Support, then Steam. You should see Steam.app and a steamapps folder. Bannerlord has no Mac version: if you play with CrossOver, choose the Steam folder inside that bottle instead, the one that contains steam.exe.", "En Finder, mantén Opción y elige Ir, luego Biblioteca. Abre Application Support y después Steam. Debes ver Steam.app y una carpeta steamapps. Bannerlord no tiene versión para Mac: si juegas con CrossOver, elige la carpeta de Steam dentro de esa botella, la que contiene steam.exe.", "Dans le Finder, maintiens Option et choisis Aller, puis Bibliothèque. Ouvre Application Support, puis Steam. Tu dois voir Steam.app et un dossier steamapps. Bannerlord n'a pas de version Mac : si tu joues avec CrossOver, choisis plutôt le dossier Steam dans cette bouteille, celui qui contient steam.exe.", "Im Finder die Wahltaste halten und Gehe zu, dann Bibliothek wählen. Application Support öffnen, dann Steam. Dort liegen Steam.app und ein Ordner steamapps. Bannerlord hat keine Mac-Version: wenn du mit CrossOver spielst, wähle stattdessen den Steam-Ordner in dieser Bottle, den mit steam.exe.", "В Finder удерживай Option и выбери Переход, затем Библиотека. Открой Application Support, потом Steam. Там должны быть Steam.app и папка steamapps. У Bannerlord нет версии для Mac: если играешь через CrossOver, выбери папку Steam внутри этой бутылки, ту, где steam.exe." } },
            { "setupStep3k", new[] { "Don't pick the game", "No elijas el juego", "Ne choisis pas le jeu", "Nicht das Spiel wählen", "Не выбирай игру" } },
            { "setupStep3", new[] { "Don't open Mount & Blade II Bannerlord, and don't stop on the steamapps folder. Bannerlord can sit on another drive. We follow Steam's library list.", "No abras Mount & Blade II Bannerlord y no te quedes en la carpeta steamapps. Bannerlord puede estar en otro disco. Seguimos la lista de bibliotecas de Steam.", "N'ouvre pas Mount & Blade II Bannerlord et ne t'arrête pas sur le dossier steamapps. Bannerlord peut être sur un autre disque. Nous suivons les bibliothèques Steam.", "Öffne nicht Mount & Blade II Bannerlord und bleib nicht im Ordner steamapps. Bannerlord kann auf einem anderen Laufwerk liegen. Wir folgen Steams Bibliotheken.", "Не открывай Mount & Blade II Bannerlord и не останавливайся на папке steamapps. Bannerlord может быть на другом диске. Мы смотрим библиотеки Steam." } },
            { "setupFound", new[] { "Steam looks like it is already installed here. Use this folder, or choose a different one.", "Parece que Steam ya está instalado aquí. Usa esta carpeta o elige otra.", "Steam semble déjà installé ici. Utilise ce dossier, ou choisis-en un autre.", "Steam scheint schon hier installiert zu sein. Nimm diesen Ordner oder wähl einen anderen.", "Похоже, Steam уже установлен здесь. Используй эту папку или выбери другую." } },
            { "setupUse", new[] { "USE THIS FOLDER", "USAR ESTA CARPETA", "UTILISER CE DOSSIER", "DIESEN ORDNER", "ЭТА ПАПКА" } },
            { "setupChooseOther", new[] { "CHOOSE A DIFFERENT FOLDER", "ELEGIR OTRA CARPETA", "CHOISIR UN AUTRE DOSSIER", "ANDEREN ORDNER", "ДРУГАЯ ПАПКА" } },
            { "setupChoose", new[] { "CHOOSE STEAM FOLDER", "ELEGIR CARPETA DE STEAM", "CHOISIR LE DOSSIER STEAM", "STEAM-ORDNER WÄHLEN", "ВЫБРАТЬ ПАПКУ STEAM" } }
        };

        // Every row has to carry one entry per language.
        static UiText()
        {
            // Runs once, after every static field initializer above, including Map's, has
            // finished, so Map is fully built when this loop reads it. Map's collection
            // initializer calls Add for each entry, so a repeated key throws ArgumentException
            // before this loop is reached. Either failure leaves UiText unusable, with every later
            // access throwing TypeInitializationException; the message of the exception thrown
            // here is the offending key, which names the row to fix.
            foreach (KeyValuePair<string, string[]> row in Map)
            {
                // The row must have one entry per code in Codes (and so in Cultures). Otherwise
                // row[_index] could read the wrong language or go out of range.
                if (row.Value.Length != Codes.Length)
                    throw new InvalidOperationException(row.Key);
            }
        }

        // The window titles, cards, buttons and rows the UI binds to; each one
        // returns the text for the language in use.
        public string LauncherSubtitle { get { return Get("launcherSubtitle"); } }

        /// <summary>
        /// Each getter calls Get on every read and caches nothing, so after Set raises its
        /// empty-name notice a binding that re-reads any of these gets the new column. Keys with
        /// placeholders or used for status and error text, such as readyDetail or errPort, have no
        /// property here and are reached through Get or Format by key.
        /// </summary>
        public string Modpack { get { return Get("modpack"); } }
        /// <summary>
        /// Servers and ServersTitle read different rows, servers and serversTitle, whose text
        /// differs in case in most columns, so either can be edited without touching the other.
        /// </summary>
        public string Servers { get { return Get("servers"); } }
        public string Settings { get { return Get("settings"); } }
        public string Minimize { get { return Get("minimize"); } }
        public string Close { get { return Get("close"); } }
        /// <summary>
        /// The steam and bannerlord rows hold the same word in all five columns; they still go
        /// through Get, so a language-specific spelling can be added by editing the row alone.
        /// </summary>
        public string Steam { get { return Get("steam"); } }
        public string ChangeFolder { get { return Get("changeFolder"); } }
        public string Bannerlord { get { return Get("bannerlord"); } }
        public string UnpacksInto { get { return Get("unpacksInto"); } }
        public string LastUpdated { get { return Get("lastUpdated"); } }
        public string LaunchWith { get { return Get("launchWith"); } }
        public string Installed { get { return Get("installed"); } }
        public string Live { get { return Get("live"); } }
        public string UpToDate { get { return Get("upToDate"); } }
        public string PatchNotes { get { return Get("patchNotes"); } }
        public string Website { get { return Get("website"); } }

        public string ServersTitle { get { return Get("serversTitle"); } }
        /// <summary>
        /// Refresh reads refresh, not update, although some columns of the two rows hold the same
        /// word; the rows stay separate so either can change alone.
        /// </summary>
        public string Refresh { get { return Get("refresh"); } }
        public string AddServer { get { return Get("addServer"); } }
        /// <summary>
        /// NamePh and the three prompt getters after it are plain lookups like every label, so a
        /// key removed from Map would appear on screen as its raw name, such as "namePh".
        /// </summary>
        public string NamePh { get { return Get("namePh"); } }
        public string AddressPh { get { return Get("addressPh"); } }
        public string PortPh { get { return Get("portPh"); } }
        public string PasswordPh { get { return Get("passwordPh"); } }
        public string Add { get { return Get("add"); } }
        /// <summary>
        /// Join and LogIn read separate rows that share the same Russian word; editing the join row
        /// leaves the logIn text unchanged.
        /// </summary>
        public string Join { get { return Get("join"); } }
        public string SelectServer { get { return Get("selectServer"); } }
        public string PasswordLabel { get { return Get("passwordLabel"); } }
        public string PasswordHint { get { return Get("passwordHint"); } }
        public string Remove { get { return Get("remove"); } }

        public string SettingsTitle { get { return Get("settingsTitle"); } }
        public string SettingsLead { get { return Get("settingsLead"); } }
        public string SteamFolder { get { return Get("steamFolder"); } }
        public string Browse { get { return Get("browse"); } }
        /// <summary>
        /// Chooses among three rows by platform on every read: steamHelpMac when
        /// Core.OperatingSystem.IsMacOS() returns true, else steamHelpLinux when IsLinux() returns
        /// true, else steamHelp. The macOS test comes first, so it wins if both report true. The
        /// chosen row is then read in the current language, so the text depends on both the
        /// platform check and the last Set.
        /// </summary>
        public string SteamHelp
        {
            get
            {
                // The chosen key is a plain string, so a typo in one of these three names would
                // show that key text only on the platform that selects it, since Get returns
                // unknown keys unchanged.
                return Get(Core.OperatingSystem.IsMacOS() ? "steamHelpMac"
                    : Core.OperatingSystem.IsLinux() ? "steamHelpLinux"
                    : "steamHelp");
            }
        }
        /// <summary>
        /// Only the heading; the count text lives in the parallel row, whose {0} has to be filled
        /// through Format.
        /// </summary>
        public string Downloads { get { return Get("downloads"); } }
        /// <summary>
        /// RequireCheck and RequireHelp are text only; the setting they describe is neither stored
        /// nor read in this class.
        /// </summary>
        public string RequireCheck { get { return Get("requireCheck"); } }
        public string RequireHelp { get { return Get("requireHelp"); } }
        public string Admin { get { return Get("admin"); } }
        public string AdminPasswordPh { get { return Get("adminPasswordPh"); } }
        public string LogIn { get { return Get("logIn"); } }
        /// <summary>
        /// Labels only; this class holds no key values, just the text shown around the fields.
        /// </summary>
        public string R2Key { get { return Get("r2Key"); } }
        public string AccessKeyPh { get { return Get("accessKeyPh"); } }
        public string R2Secret { get { return Get("r2Secret"); } }
        public string OvhKey { get { return Get("ovhKey"); } }
        public string OvhSecret { get { return Get("ovhSecret"); } }
        public string SecretKeyPh { get { return Get("secretKeyPh"); } }
        public string SaveKey { get { return Get("saveKey"); } }
        public string Upload { get { return Get("upload"); } }
        /// <summary>
        /// Cancel reads the general cancel row; the cancelled and uploadCancelled rows are separate
        /// keys with no property here.
        /// </summary>
        public string Cancel { get { return Get("cancel"); } }
        public string Save { get { return Get("save"); } }

        /// <summary>
        /// Setup screen text; most of these getters are fixed lookups, while SetupStep1,
        /// SetupStep2k and SetupStep2 pick a platform-specific row first.
        /// </summary>
        public string SetupTitle { get { return Get("setupTitle"); } }
        public string SetupLead { get { return Get("setupLead"); } }
        /// <summary>
        /// The getters ending in k read their own rows, separate from the unsuffixed ones beside
        /// them, so each of a pair can be edited independently.
        /// </summary>
        public string SetupWorkshopk { get { return Get("setupWorkshopk"); } }
        public string SetupWorkshop { get { return Get("setupWorkshop"); } }
        public string SetupWorkshopLink { get { return Get("setupWorkshopLink"); } }
        public string SetupStep1k { get { return Get("setupStep1k"); } }
        /// <summary>
        /// Only the macOS check matters here: setupStep1Mac when IsMacOS() returns true, otherwise
        /// setupStep1, which covers every other platform.
        /// </summary>
        public string SetupStep1 { get { return Get(Core.OperatingSystem.IsMacOS() ? "setupStep1Mac" : "setupStep1"); } }
        /// <summary>
        /// Same three-way platform choice, in the same order, as SteamHelp, between setupStep2kMac,
        /// setupStep2kLinux and setupStep2k.
        /// </summary>
        public string SetupStep2k
        {
            get
            {
                // A typo in one of these keys would show only on the platform that selects it, for
                // the same reason as in SteamHelp.
                return Get(Core.OperatingSystem.IsMacOS() ? "setupStep2kMac"
                    : Core.OperatingSystem.IsLinux() ? "setupStep2kLinux"
                    : "setupStep2k");
            }
        }
        /// <summary>
        /// Same choice again for the longer step text; each of the three rows has all five language
        /// columns, so the platform and language choices combine freely, for example
        /// setupStep2Linux read in the de column.
        /// </summary>
        public string SetupStep2
        {
            get
            {
                return Get(Core.OperatingSystem.IsMacOS() ? "setupStep2Mac"
                    : Core.OperatingSystem.IsLinux() ? "setupStep2Linux"
                    : "setupStep2");
            }
        }
        /// <summary>
        /// SetupStep3k and SetupStep3 use one row each on every platform, unlike steps 1 and 2.
        /// </summary>
        public string SetupStep3k { get { return Get("setupStep3k"); } }
        public string SetupStep3 { get { return Get("setupStep3"); } }
        /// <summary>
        /// SetupFound, SetupUse, SetupChooseOther and SetupChoose are fixed lookups, and nothing in
        /// this class chooses between them.
        /// </summary>
        public string SetupFound { get { return Get("setupFound"); } }
        public string SetupUse { get { return Get("setupUse"); } }
        public string SetupChooseOther { get { return Get("setupChooseOther"); } }
        public string SetupChoose { get { return Get("setupChoose"); } }
    }
}
