/*
 * Supplies two JavaScript programs as verbatim C# string literals and returns them unchanged from
 * codeTVPrograms and codeCheckVideoPage; the class never evaluates them itself. The first program
 * defines page helpers that find the active video across the document and nested frames, add or
 * remove named style elements, run at most one site-specific start action per document, and
 * control playback. The second program decides whether the loaded page is a usable video page and
 * ends by calling that check, so its result is the script's completion value. Disposal runs
 * through release methods with empty bodies.
 */
using MetaWebExInterface;
using System;

namespace MetaWebEx {
    /// <summary>
    /// Instances hold no fields, so one instance can serve any number of calls in any order, even
    /// after Dispose, and every call returns the same text.
    /// </summary>
    public class JSCodeStorage : IJSCodeStorage, IDisposable {
        
        /// <summary>
        /// Needs no arguments or setup, since both scripts are fixed text.
        /// </summary>
        public JSCodeStorage() {
        }

        /// <summary>
        /// The returned text consists only of function declarations with no top-level call, so
        /// evaluating it as a script just defines globals. A caller must then invoke an entry point
        /// such as executeCustomSiteAction, pauseOrResumePlayingInt, seekToInt, setVolumeInt or
        /// setMutedInt, and evaluating it again redefines the same functions.
        /// </summary>
        public string codeTVPrograms() {
            // getAllVideosInfo collects video elements from the top document, then recurses
            // through frames and their frames, pairing each with its owning document; a frame that
            // throws on access is logged and skipped. appendVideosInfo keeps the list null until
            // something is added, so no videos gives null rather than an empty array. getVideoInfo
            // picks the first unpaused video, else the first with no error, else the first one at
            // all. executeCustomSiteAction keeps a latch and a counter on document: counts 0
            // through 60 each allow one try, so at most 61 tries, and the first handler returning
            // true stops all later tries.
            string statement = @"
//scriptStyles
function addStyle(name, css, doc) {
	if (!isElemDefined(doc)) doc = document;

	if (hasElemWithClass(name, doc)) {
		console.log('addStyle style already added ' + name);
		return;
	}

	var style = doc.createElement('style');
	style.classList.add(name);
	style.type = 'text/css';
	if (style.styleSheet) {
		style.styleSheet.cssText = css;
	} else {
		style.appendChild(document.createTextNode(css));
	}

	var head = doc.head || doc.getElementsByTagName('head')[0];
	head.appendChild(style);
}

function removeStyle(name, doc) {
	if (!isElemDefined(doc)) doc = document;

	var styles = doc.getElementsByClassName(name);
	if (styles.length == 0) return;

	console.log('removeStyle removing style ' + name);
	var head = doc.head || doc.getElementsByTagName('head')[0];
	head.removeChild(styles[0]);
}

function hasElemWithClass(name, doc) {
	if (!isElemDefined(doc)) doc = document;

	styles = doc.getElementsByClassName(name);
	return styles.length > 0;
}

function isElemDefined(elem) {
	return typeof elem !== 'undefined';
}


//scriptGetVideo

function appendToArray(destArray, srcArray) {
	srcArray.forEach(function(v) {this.push(v)}, destArray);
}

function appendVideosInfo(srcVideosInfo, destVideosInfo) {
	if (srcVideosInfo != null && srcVideosInfo.length > 0) {
		if (destVideosInfo == null)
			destVideosInfo = [];
		appendToArray(destVideosInfo, srcVideosInfo);
	}
	return destVideosInfo;
}

function createVideosInfo(videos, doc) {
	if (videos.length == 0) return null;

	var videosInfo = [];

	for (var i = 0; i < videos.length; i++) {
		var video = videos[i];
		videosInfo.push({video:video, doc:doc});
	}

	return videosInfo;
}

function getVideo() {
	var videoInfo = getVideoInfo();
	return videoInfo != null ? videoInfo.video : null;
}

function getVideoInfo() {
	//console.log('getVideoInfo');

	var videosInfo = getAllVideosInfo();
	if (videosInfo == null) return null;

	//console.log('getVideoInfo: videosInfo.length=' + videosInfo.length);

	var videoInfo = getPlayingVideo(videosInfo);
	if (videoInfo == null)
		videoInfo = getPlayableVideo(videosInfo);

	return videoInfo;
}

function getPlayingVideo(videosInfo) {
	if (videosInfo == null) return null;

	for (var i = 0; i < videosInfo.length; i++) {
		var videoInfo = videosInfo[i];
		if (!videoInfo.video.paused) {
			//console.log('getPlayingVideo: video=' + videoInfo.video.currentSrc);
			return videoInfo;
		}
	}

	//console.log('getPlayingVideo: no video');
	return null;
}

function getPlayableVideo(videosInfo) {
	if (videosInfo == null) return null;

	for (var i = 0; i < videosInfo.length; i++) {
		var videoInfo = videosInfo[i];
		if (videoInfo.video.error == null) {
			//console.log('getPlayableVideo: video=' + videoInfo.video.currentSrc);
			return videoInfo;
		}
	}

	if (videosInfo.length > 0) {
		console.log('getPlayableVideo: first video=' + videosInfo[0]);
		return videosInfo[0];
	}

	//console.log('getPlayableVideo: no video');
	return null;
}

function getAllVideosInfo() {
	var allVideosInfo = null;

	var videosInfo = getDocVideosInfo(document);
	allVideosInfo = appendVideosInfo(videosInfo, allVideosInfo);

	videosInfo = getFramesVideosInfo(frames);
	allVideosInfo = appendVideosInfo(videosInfo, allVideosInfo);

	return allVideosInfo;
}

function getDocVideosInfo(doc) {
	var videosInfo = null;

	var videos = doc.getElementsByTagName('video');
	//console.log('getDocAllVideosInfo: videos.length=' + videos.length);

	var docVideosInfo = createVideosInfo(videos, doc);
	videosInfo = appendVideosInfo(docVideosInfo, videosInfo);

	return videosInfo;
};

function getFramesVideosInfo(frames) {
	//console.log('getFramesVideosInfo: frames.length=' + frames.length);

	var videosInfo = null;

	for (var i = 0; i < frames.length; i++) {
		try {
			var frame = frames[i];
			
			var docVideosInfo = getDocVideosInfo(frame.document);
			videosInfo = appendVideosInfo(docVideosInfo, videosInfo);

			var framesVideosInfo = getFramesVideosInfo(frame.frames);
			videosInfo = appendVideosInfo(framesVideosInfo, videosInfo);
		} catch (e) {
			console.log('getFramesVideosInfo: exception ' + e);
		}
	}

	return videosInfo;
}


// elements

function appendArrayToArray(srcArray, destArray) {
	if (srcArray != null && srcArray.length > 0) {
		if (destArray == null)
			destArray = [];
		appendToArray(destArray, srcArray);
	}
	return destArray;
}

function createElementsInfo(elements, doc) {
	if (elements.length == 0) return null;

	var elementsInfo = [];

	for (var i = 0; i < elements.length; i++) {
		var elem = elements[i];
		elementsInfo.push({elem:elem, doc:doc});
	}

	return elementsInfo;
}

function getAllElementsInfoByTag(tag) {
	var allElementsInfo = null;

	var elementsInfo = getDocElementsInfoByTag(document, tag);
	allElementsInfo = appendArrayToArray(elementsInfo, allElementsInfo);

	elementsInfo = getFramesElementsInfoByTag(frames, tag);
	allElementsInfo = appendArrayToArray(elementsInfo, allElementsInfo);

	return allElementsInfo;
}

function getDocElementsInfoByTag(doc, tag) {
	var elementsInfo = null;

	var elements = doc.getElementsByTagName(tag);
	//console.log('getDocElementsInfoByTag: elements.length=' + elements.length);

	var docElementsInfo = createElementsInfo(elements, doc);
	elementsInfo = appendArrayToArray(docElementsInfo, elementsInfo);

	return elementsInfo;
};

function getFramesElementsInfoByTag(frames, tag) {
	//console.log('getFramesElementsInfoByTag: frames.length=' + frames.length);

	var elementsInfo = null;

	for (var i = 0; i < frames.length; i++) {
		try {
			var frame = frames[i];
			
			var docElementsInfo = getDocElementsInfoByTag(frame.document, tag);
			elementsInfo = appendArrayToArray(docElementsInfo, elementsInfo);

			var framesElementsInfo = getFramesElementsInfoByTag(frame.frames, tag);
			elementsInfo = appendArrayToArray(framesElementsInfo, elementsInfo);
		} catch (e) {
			console.log('getFramesElementsInfoByTag: exception ' + e);
		}
	}

	return elementsInfo;
}
////


function executeCustomFullScreenRequest(video, doc) {
	if (isYoutube()) {
		console.log('executeFullScreenRequest: youtube');
		doc.getElementsByClassName('ytp-fullscreen-button')[0].click()
		return true;
	}

	return false;
}

function executeCustomSiteAction() {
	//console.log('executeCustomSiteAction: done:' + document.executedCustomSiteAction + ', count:' + document.executedCustomSiteActionCount);
	try {
		if (document.executedCustomSiteAction)
			return;

		if (document.executedCustomSiteActionCount == undefined)
			document.executedCustomSiteActionCount = 0;
		if (document.executedCustomSiteActionCount > 60)
			return;
		document.executedCustomSiteActionCount++;

		if (executeCustomSiteActionInternal())
			document.executedCustomSiteAction = true;

	} catch (e) {
		console.log('executeCustomSiteAction: exception:' + e);
	}
}

function executeCustomSiteActionInternal() {
	if (executeCustomActionKika()) return true;
	if (executeCustomActionWowzaPlayer()) return true;
	if (executeCustomActionFlowPlayer()) return true;
	if (executeCustomActionJWPlayer()) return true;
	if (executeCustomActionOoyalaPlayer()) return true;
	if (executeCustomAction_rheinmaintv()) return true;
	if (executeCustomAction_muenchentv()) return true;
    if (executeCustomActionZDF()) return true;
	if (executeCustomActionTvNow()) return true;
    if (executeCustomAction_3sat()) return true;
	
	return false;
}

function acceptCookies() {
	var cookiesBtns = [document.getElementById('onetrust-accept-btn-handler'), 
		document.querySelector('button.sp_choice_type_ACCEPT_ALL')];
	
	for (var i = 0; i < cookiesBtns.length; i++)
		if(cookiesBtns[i] != null) {
			cookiesBtns[i].click();
			return true;
		}

	return false;
}

function urlContains(str) {
	return document.URL.indexOf(str) >= 0;
}

function isYoutube() {
	return urlContains('youtube');
}

function isTvNow() {
	return urlContains('tvnow.de');
}

function executeCustomActionTvNow() {
    if (!isTvNow()) return false;

	acceptCookies();

    var btns = getAllElementsInfoByTag('button');
    if (btns == null || btns.length < 1)
        return;

    for (var btn of btns) {
        if (btn.elem.click == null) continue;

		var text = btn.elem.textContent || btn.elem.innerText;
		if (text !== 'Zustimmen') continue;

        console.log('executeCustomActionTvNow: clicking Zustimmen btn ' + btn.elem);
        btn.elem.click();
        return true;
    }

    return false;
}

function isZDF() {
	return urlContains('zdf.de');
}

function executeCustomActionZDF() {
    if (!isZDF()) return false;

    acceptCookies();

    var btns = document.getElementsByClassName('js_play');
    if (btns.length < 1)
        return;

    for (var btn of btns) {
        if (btn.click == null) continue;

        console.log('executeCustomActionZDF: clicking start btn ' + btn);
        btn.click();
        return true;
    }

    return false;
}

function isKika() {
	return urlContains('kika.de');
}

function executeCustomActionKika() {
	if (!isKika()) return false;

	var as = document.getElementsByTagName('a');
	if (as.length < 1)
		return false;

	for (var a of as) {
		if (a.id.length == 0 || a.onclick == null) continue;

		console.log('executeCustomActionKika: clicking anchor ' + a.id);
		a.onclick();
		return true;
	}

	return false;
}

function isWowzaPlayer() {
	return window.WowzaPlayer !== undefined;
}

function executeCustomActionWowzaPlayer() {
	if (!isWowzaPlayer()) return false;

	console.log('executeCustomActionWowzaPlayer: WowzaPlayer.f.playerElement.play()');
	WowzaPlayer.f.playerElement.play();
	return true;
}

function getFlowPlayer() {
	try {
		return flowplayer();
	} catch (e) {
		console.log('getFlowPlayer: exception:' + e);
	}

	try {
		return frames[0].flowplayer();
	} catch (e) {
		console.log('getFlowPlayer: exception:' + e);
	}

	try {
		return frames[0].frames[0].flowplayer();
	} catch (e) {
		console.log('getFlowPlayer: exception:' + e);
	}

	return null;
}

function useFlowPlayer() {
	return urlContains('museostorico.it') || urlContains('radioetv.it') || urlContains('deraktionaer.tv');
}

function executeCustomActionFlowPlayer() {
	if (!useFlowPlayer())
		return false;

	var flowPlayer = getFlowPlayer();
	if (flowPlayer == null)
		return false;

	try {
		console.log('executeCustomActionFlowPlayer: flowPlayer.load()');
		flowPlayer.load();
		return true;
	} catch (e) {
		console.log('executeCustomActionFlowPlayer: exception:' + e);
		return false;
	}
}

function isJWPlayer() {
	if (window.jwplayer === undefined) return false;
	if (window.jwplayer().play === undefined) return false;
	return true;
}

function executeCustomActionJWPlayer() {
	if (!isJWPlayer()) return false;

	console.log('executeCustomActionJWPlayer: jwplayer().play()');
	jwplayer().play();
	return true;
}

function isOoyalaPlayer() {
	return window.pp !== undefined;
}

function executeCustomActionOoyalaPlayer() {
	if (!isOoyalaPlayer()) return false;

	console.log('executeCustomActionOoyalaPlayer: window.pp.play()');
	window.pp.play();
	return true;
}

function is_rheinmaintv() {
	return urlContains('rheinmaintv.de');
}

function executeCustomAction_rheinmaintv() {
	if (!is_rheinmaintv()) return false;
	if (window.App === undefined) return false;
	
	console.log('executeCustomAction_rheinmaintv: placeholder-video.click()');
	App.init();
	document.getElementById('placeholder-video').click();
	return true;
}

function is_muenchentv() {
	return urlContains('muenchen.tv');
}

function executeCustomAction_muenchentv() {
	if (!is_muenchentv()) return false;
	
	console.log('executeCustomAction_muenchentv: scrollIntoView()');
	document.getElementsByTagName('video')[0].scrollIntoView();
	return true;
}

function is_3sat() {
	return urlContains('3sat.de');
}

function executeCustomAction_3sat() {
	if (!is_3sat()) return false;

	return acceptCookies();
}

function is_netflix() {
	return urlContains('netflix.com');
}

function seekNetflix(positionPercent)
{
	console.log('seekTo Netflix specific');
	var player = netflix.appContext.state.playerApp.getAPI().videoPlayer.getVideoPlayerBySessionId(netflix.appContext.state.playerApp.getAPI().videoPlayer.getAllPlayerSessionIds()[0]);
	var crtTime = positionPercent * player.getDuration() / 100;
	player.seek(crtTime);
}


function hideFullScreenButton() {
	var name = 'hideFullScreenButton';
	if (hasElemWithClass(name)) return;

	var css = 'video::-webkit-media-controls-fullscreen-button { display: none; }';
	addStyle(name, css);
}



function hideVideoControls(doc) {
	var name = 'hideVideoControls';
	if (hasElemWithClass(name, doc)) return;

	var css = 'video::-webkit-media-controls { display: none !important; }';
	addStyle(name, css, doc);
}

function showVideoControls(doc) {
	var name = 'hideVideoControls';
	removeStyle(name, doc);
}


//scriptPlayback
function pauseOrResumePlayingInt() {
	var video = getVideo();
	if (video == null) {
		console.log('pauseOrResumePlaying: video = null');
		return;
	}

	if (video.paused)
		video.play();
	else
		video.pause();
}

function seekToInt(positionPercent) {
	var video = getVideo();
	if (video == null) {
		console.log('seekTo: video = null');
		return;
	}

	if(is_netflix()) {
		seekNetflix(positionPercent);
		return;
	}

	var crtTime = 0;
	if (video.duration > 0)
		crtTime = positionPercent * video.duration / 100;
	video.currentTime = crtTime;
}

function setVolumeInt(volume) {
	var video = getVideo();
	if (video == null) {
		console.log('setVolume: video = null');
		return;
	}

	video.volume = volume;
}

function setMutedInt(muted) {
	var video = getVideo();
	if (video == null) {
		console.log('setMuted: video = null');
		return;
	}

	video.muted = muted;
}
";
            // In the returned script, the style helpers key each injected style element by a class
            // name. hideVideoControls and hideFullScreenButton therefore add at most one copy, and
            // showVideoControls removes it by the same name. The playback functions look up the
            // video again through getVideo on every call and only log when none exists. seekToInt
            // maps a percentage to seconds: 25 with a 200 s duration sets currentTime to 50, while
            // a duration of 0 or NaN fails the > 0 test and seeks to 0. One hostname instead goes
            // through a player-API seek using the same percentage formula.
            return statement;
        }

        /// <summary>
        /// When evaluated by a host that returns a script's completion value, the result is the
        /// object from the final isProperVideoPage() call. It has goodVideoPage as a boolean and
        /// location as document.location.href; every call in the script passes no reason, so the
        /// reason key is absent.
        /// </summary>
        public string codeCheckVideoPage() {
            // isProperVideoPage tests hostname substrings in a fixed order and the first match
            // decides; a host matching none counts as a good page, and one further host is always
            // rejected. One handler accepts only paths containing /watch/. Another requires a
            // slash, ten characters from A-Z or 0-9, then a slash or ?, as in /B0ABCDEF12/, and
            // then a playback node. A third rejects a login host, then accepts when a Login link
            // exists or the path has /play/. The last rejects when a message overlay exists and
            // otherwise accepts only exactly one video element.
            string statement = @"function formatResponse(isVideo, reason) {
	if(reason == null)
		return {goodVideoPage:isVideo, location:document.location.href}
	return {goodVideoPage:isVideo, reason:reason, location:document.location.href};
}

function customNetflixCheck(videos) {
	if(document.location.href.includes('/watch/')) {
		console.log('Proper video page');
		return formatResponse(true);
	}
	if(document.querySelector('a.authLinks') != null) {
		console.log('Login needed');
		return formatResponse(false);
	}
	return formatResponse(false);
}
function customAmazonCheck(videos) {
	// first check page url
	if(/.*?\/[A-Z0-9]{10}[\/\?]/.test(document.location.href) == false) {
		return formatResponse(false);
	}
	//check if play button is available
	if(document.querySelector('div.dv-dp-node-playback') != null) {
		return formatResponse(true);
	}
	
	console.log('Login needed');
	return formatResponse(false);
}
function customJoynCheck(videos) {
	// first check page url
	if(document.location.href.includes('.7pass.de')) {
		console.log('login requred');
		return formatResponse(false); // login required
	}
	//check login button
	if(document.querySelector('a[aria-label=""Login""]') != null) {
		console.log('signed off');
		return formatResponse(true); // signed off 
	}
	if(document.location.href.includes('/play/')) {
		console.log('Proper video page');
		return formatResponse(true);
	}
	return formatResponse(false);
}
function customTvNowCheck(videos) {
	//check message blocker
	if(document.querySelector('div[class=""message-overlay""]') != null) {
		console.log('blocked by message');
		return formatResponse(false); // signed off 
	}
	
	if(videos.length == 1) {
		return formatResponse(true);
	}
	
	if(document.querySelector('a[nowtrack=""login""]') != null ||
		document.querySelector('tvnow-lib-forms-button[label=""Einloggen""]')) {
		console.log('login requred');
		return formatResponse(false); // signed off 
	}
	
	if(document.querySelector('now-upsell-popup') != null ){
		console.log('premium requred');
		return formatResponse(false);
	}
	
	return formatResponse(false);
}

function isProperVideoPage() {
	var videos = document.querySelectorAll('video');
	console.log('Videos detected: '+videos.length);
	
	if(document.location.hostname.includes('netflix.'))
		return customNetflixCheck(videos);
	if(document.location.hostname.includes('amazon.'))
		return customAmazonCheck(videos);
	if(document.location.hostname.includes('joyn.de'))
		return customJoynCheck(videos);
	if(document.location.hostname.includes('tvnow.de'))
		return customTvNowCheck(videos);
	if(document.location.hostname.includes('7pass.de'))
		return formatResponse(false);

	return formatResponse(true);
}
isProperVideoPage();
";
            // In a verbatim literal a doubled quote becomes one quote and backslashes stay as
            // typed, so the script receives selectors such as a[aria-label="Login"] and the regex
            // escapes \/ and \? unchanged.
            return statement;
        }


        /// <summary>
        /// With disposing true, reached from Dispose(), cleanup runs through ReleaseManaged, which
        /// itself calls ReleaseUnmanaged. With false, the finalizer path of the standard pattern,
        /// only ReleaseUnmanaged runs, because other managed objects may already have been
        /// finalized by then.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing) {
            if (disposing) {
                this.ReleaseManaged();
            } else {
                this.ReleaseUnmanaged();
            }
        }

        /// <summary>
        /// Runs the virtual overload with true so an override's cleanup is included. Calling it
        /// again only reruns the same release calls.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            // Comes after Dispose(true) so finalization is suppressed only once cleanup has
            // returned without throwing.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed cleanup ends by chaining to ReleaseUnmanaged, so the disposing path performs
        /// both kinds of release, managed first.
        /// </summary>
        private void ReleaseManaged() {
            this.ReleaseUnmanaged();
        }

        /// <summary>
        /// Both disposal paths end here, making it the single place for unmanaged release.
        /// </summary>
        private void ReleaseUnmanaged() {
        }


    }
    
}
