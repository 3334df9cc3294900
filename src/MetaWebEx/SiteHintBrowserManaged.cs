/*
 * Adapts a WebBrowser to the SiteHintBrowser contract: the constructor copies some capability
 * flags from the wrapped browser and takes the rest from its arguments, and the launch, process
 * and shutdown calls are forwarded unchanged. The one method that adds behaviour builds the script
 * injected into pages. It places a set of JavaScript controllers, one per known site and chosen by
 * the page URL, in front of the wrapped browser's own script. The host can then call checkTags,
 * prepareForRecording and the skip-fragment functions without knowing which site is loaded.
 * Disposal follows the standard Dispose pattern but releases nothing.
 */
using System;
using System.Collections.Generic;


namespace MetaWebEx
{
	/// <summary>
	/// In this class the inherited capability properties are assigned only in the constructor, so
	/// they keep the values read at construction even if the wrapped browser's own values change
	/// later.
	/// </summary>
	public class SiteHintBrowserManaged :  SiteHintBrowser, IDisposable
	{
		string _sourceKey;
        /// <summary>
        /// Receives every forwarded call. The constructor dereferences it straight away, so a null
        /// browser throws NullReferenceException at the Id copy, before any other property or field
        /// is set.
        /// </summary>
        WebBrowser _webBrowser;
        /// <summary>
        /// GetRecordingSpeeds hands back this same list reference, so changes one caller makes to
        /// the list are seen by every later caller. A null argument is stored and returned as is.
        /// </summary>
        List<RecordingSpeed> _recordingSpeeds;

        /// <summary>
        /// Splits capabilities by where they come from. Identity, install state, default status,
        /// tag polling, sandboxing, video recording and high-speed recording are read from
        /// webBrowser. Protection, forced HD, six-channel audio, subtitle capture and search, and
        /// advanced splitting come from the arguments.
        /// </summary>
        public SiteHintBrowserManaged(string sourceKey,
            WebBrowser webBrowser,
            bool isProtected,
            bool isAbleForceHD,
            bool isAble6chAudio,
            bool isAbleSubtitleCapture,
            bool isAbleSubtitleSearch,
            bool isAdvancedSplittingSupported,
            List<RecordingSpeed> recSpeeds)
        {
            _webBrowser = webBrowser;
            // Each value is read once here, so later changes on webBrowser do not show up in this
            // wrapper's properties.
            Id = webBrowser.Id;
            Name = webBrowser.Name;
            IsInstalled = webBrowser.IsInstalled;
            IsDefault = webBrowser.IsDefault;
            IsProtected = isProtected;
            IsTagPollingSupported = webBrowser.IsTagPollingSupported;
            IsAbleForceFullHD = isAbleForceHD;
            IsAble6chAudioPlayback = isAble6chAudio;
            IsAbleSubtitleCapture = isAbleSubtitleCapture;
            IsAbleSubtitleSearch = isAbleSubtitleSearch;
            IsSandboxable = webBrowser.IsSandboxable;
            IsVideoRecordable = webBrowser.IsVideoRecordable;
            // True only when both sides agree. With isAbleSubtitleCapture false the result is
            // false whatever the browser reports; with it true, the browser's own flag passes
            // through.
            DoesSubtitleCaptureRequireWorkaround = isAbleSubtitleCapture && webBrowser.DoesSubtitleCaptureRequireWorkaround;
            IsHighSpeedVideoRecordingSupported = webBrowser.IsHighSpeedVideoRecordingSupported;
            IsAdvancedSplittingSupported = isAdvancedSplittingSupported;
            // Kept by reference, not copied, as noted on the field.
            _recordingSpeeds = recSpeeds;
            _sourceKey = sourceKey;
        }

        /// <summary>
        /// Reached only from Dispose(true). It goes through ReleaseUnmanaged, whose body is empty,
        /// so disposing frees nothing and does not dispose _webBrowser.
        /// </summary>
        private void DisposeManaged()
        {
            ReleaseUnmanaged();
        }

        /// <summary>
        /// Both branches of Dispose(bool) end here, and since the body is empty either path does no
        /// work.
        /// </summary>
        private void ReleaseUnmanaged()
        {
        }

        /// <summary>
        /// Returns whatever the wrapped browser's PreLaunch returns; this class adds no checks and
        /// keeps no launch state of its own.
        /// </summary>
        public override bool PreLaunch(SiteHintBrowser.LaunchParams param)
        {
            return _webBrowser.PreLaunch(param);
        }

        /// <summary>
        /// Both Launch overloads forward to the overload of the same shape on the wrapped browser,
        /// parameters untouched.
        /// </summary>
        public override bool Launch(SiteHintBrowser.LaunchParams param)
        {
            return _webBrowser.Launch(param);
        }

		public override bool Launch(string url)
        {
        	return _webBrowser.Launch(url);
		}

        /// <summary>
        /// The command line is built entirely by the wrapped browser from the same parameters.
        /// </summary>
        public override string GetCommandLineArguments(SiteHintBrowser.LaunchParams param)
        {
            return _webBrowser.GetCommandLineArguments(param);
        }

		/// <summary>
		/// param is passed on by reference, so anything the wrapped browser writes into it reaches
		/// this method's caller.
		/// </summary>
		public override bool IsRunning(ref SiteHintBrowser.RunningParams param)
		{
			return _webBrowser.IsRunning(ref param);
		}

		public override bool IsRunning()
		{
			return _webBrowser.IsRunning();
		}

		/// <summary>
		/// Kill and Close both forward directly; any difference between them lies in the wrapped
		/// browser.
		/// </summary>
		public override bool Kill()
		{
			return _webBrowser.Kill();
		}

		public override bool Close()
		{
			return _webBrowser.Close();
		}

	    public override List<RecordingSpeed> GetRecordingSpeeds()
        {
            return _recordingSpeeds;
        }

        /// <summary>
        /// Returns the wrapped browser's script with a fixed JavaScript prefix placed before it.
        /// The prefix defines NetflixController, AmazonController, DisneyController,
        /// AppleTvController, JoynController and the fallback GenericController, each with
        /// checkTags, init, prepareForRecording, getFragmentToSkipStatus and
        /// getFragmentToSkipTitle. At load, selectController picks the first whose URL substring
        /// matches, tested in that order, and init runs on it. The global functions of the same
        /// names delegate to the chosen controller, so the host has one entry point per action on
        /// every site.
        /// </summary>
        public override string GetJavascriptCodeToInject()
        {
            // The prefix comes first, so its top-level statements, choosing the controller and
            // calling init, run when the combined script is evaluated. JavaScript hoists function
            // declarations across a whole script, so functions declared in js can be called from
            // that top-level code. GenericController.init, which AppleTvController.init also
            // calls, schedules executeCustomSiteAction after 500 ms. That function retries every
            // 1000 ms until an action succeeds, and stops once its counter exceeds 60, which
            // allows at most 61 attempts.
            string js = _webBrowser.GetJavascriptCodeToInject();
            // Null or empty js is returned unchanged, so a browser that supplies no script gets no
            // site controllers, and a null result stays null for the caller.
            if (String.IsNullOrEmpty(js))
            {
                // Returning here skips the whole prefix, including the init call, so no retry
                // timers or automatic page clicks are started for this browser.
                return js;
            }
            // Each checkTags serialises a tags object holding Url, IsUrlGoodForBatchRecording,
            // ContentType ('Movie' or 'TvSeriesEpisode') and Title, plus season, episode and
            // episode title where known. It passes the JSON to
            // chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson only when it
            // differs from lastDetectedTags, so repeated polling reports a title once. Numbers are
            // cut by stripping leading non-digits: a span reading 'S2:E7' splits on ':' into '2'
            // and '7', and Disney text 'S1:E5 Pilot' gives 1 and 5, with 'Pilot' taken after the
            // first space.
            return 
				@"
			var NetflixController = {
				checkTags: function () {
					var titleH4Node = document.querySelector('div[class*=video-title] h4');
					if (titleH4Node == null) {
						titleH4Node = document.querySelector('div[class*=watch-video--bottom-controls-container] h4');
					}
					if (titleH4Node == null) {
						titleH4Node = document.querySelector('div[data-uia=video-title]');
					}

					if (titleH4Node != null) {
						var tvSeriesInfo = titleH4Node.parentElement.querySelectorAll('span');
						var bTvSeriesEpisode = tvSeriesInfo.length > 0;
						var tags = '';						

						if (bTvSeriesEpisode) {
							// that's a TV Series episode
							if (tvSeriesInfo.length == 1) {
								// we have only episode name, but no season number and episode number, like in https://www.netflix.com/watch/80223952
								tags = JSON.stringify(
								{ 
									Url: window.location.href,
									ContentType: 'TvSeriesEpisode',
									IsUrlGoodForBatchRecording: true,
									Title: htmlDecode(titleH4Node.innerHTML),
									EpisodeTitle: htmlDecode(tvSeriesInfo[0].innerHTML)
								});
							}else if (tvSeriesInfo.length == 2) {
								// we have season number, episode number and episode title, like in https://www.netflix.com/watch/70153404
								tags = JSON.stringify(
								{ 
									Url: window.location.href,
									IsUrlGoodForBatchRecording: true,
									ContentType: 'TvSeriesEpisode',
									Title: htmlDecode(titleH4Node.innerHTML),
									SeasonNumber: htmlDecode(tvSeriesInfo[0].innerHTML).split(':')[0].replace( /^\D+/g, ''),
									EpisodeNumber: htmlDecode(tvSeriesInfo[0].innerHTML).split(':')[1].replace( /^\D+/g, ''),
									EpisodeTitle: htmlDecode(tvSeriesInfo[1].innerHTML)
								});
							}
						}else {
							// that's a movie, like https://www.netflix.com/watch/20557937
							tags = JSON.stringify(
								{ 
									Url: window.location.href,
									IsUrlGoodForBatchRecording: true,
									ContentType: 'Movie',
									Title: htmlDecode(titleH4Node.innerHTML)
								});
						}

						if (lastDetectedTags !== tags) {
								console.log('checkTags: new tags detected - ' + tags);
								chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
								lastDetectedTags = tags;
						}
					}else {
						lastDetectedTags = '';
					}
				},

				init : function() {
				},

				prepareForRecording: function(options) {
					var player = netflix.appContext.state.playerApp.getAPI().videoPlayer.getVideoPlayerBySessionId(netflix.appContext.state.playerApp.getAPI().videoPlayer.getAllPlayerSessionIds()[0]);
					player.setMuted(false);
					if(options.seekToStart)
						player.seek(0);
					if(options.maxVolume)
						player.setVolume(1);
					if(options.fullscreen) {
						var button = document.querySelector('button.button-nfplayerFullscreen');
						if(button) button.click();
					} else {
						var button = document.querySelector('button.button-nfplayerWindowed');
						if(button) button.click();
					}
				},

				getFragmentToSkipStatus:function () {
					if (document.getElementsByClassName('skip-credits').length != 0) {
						/* Old UI intro and recap */
						return true;
					}

					if (document.querySelector(""button[data-uia='watch-credits-seamless-button']"") != null) {
						/* Credits - works in the same way in both old and New UI */
						return true;
					}
					
					/* New UI intro and recap */
					var netflixScreenReaderMessage = document.querySelector(""div[class*='screenReaderMessage'] span"");
					if (netflixScreenReaderMessage == null) {
						return false;
					}
					
					if (netflixScreenReaderMessage.innerText.length > 0) {
						/* Text 'press s to skip intro' is present */
						NetflixController.lastTimeIntroWasDetected = Date.now();
						return true;
					}
					
					/* Now we have a tricky case: when screen ready message is empty, but it can be just temporary, for a few ms
					so we ignore it if it was non-empty no more that 1.75s ago */
					if (Date.now() - NetflixController.lastTimeIntroWasDetected < 1750) {
						return true;
					}

					return false;
				},

				getFragmentToSkipTitle: function () {
					if (document.querySelector(""button[data-uia='watch-credits-seamless-button']"") != null) {
						return 'Credits';
					}

					return 'Intro';
				},

				lastTimeIntroWasDetected: 0
			}

        " + @"
				var AmazonController = {
				checkTags: function () {
					// Amazon
					var titleNode = document.querySelector('h1.atvwebplayersdk-title-text');
					if (titleNode != null && titleNode.innerHTML.length != 0) {
						var tvSeriesInfo = document.querySelector('h2.atvwebplayersdk-subtitle-text');
						var bTvSeriesEpisode = tvSeriesInfo != null && tvSeriesInfo.childNodes.length == 3;
						var tags = '';						

						var isUrlGoodForBatchRecording = /.*?\/[A-Z0-9]{10}[\/\?]/.test(window.location.href);
						if (bTvSeriesEpisode) {
							// that's a TV Series episode
							tags = JSON.stringify(
							{ 
								Url: window.location.href,
								IsUrlGoodForBatchRecording: isUrlGoodForBatchRecording,
								ContentType: 'TvSeriesEpisode',
								Title: htmlDecode(titleNode.innerHTML),
								SeasonNumber: htmlDecode(tvSeriesInfo.childNodes[0].textContent).split(',')[0].replace( /^\D+/g, '').trim(),
								EpisodeNumber: htmlDecode(tvSeriesInfo.childNodes[0].textContent).split(',')[1].replace( /^\D+/g, '').trim(),
								EpisodeTitle: htmlDecode(tvSeriesInfo.childNodes[2].textContent)
							});
						}else {
							// that's a movie
							tags = JSON.stringify(
								{ 
									Url: window.location.href,
									IsUrlGoodForBatchRecording: isUrlGoodForBatchRecording,
									ContentType: 'Movie',
									Title: htmlDecode(titleNode.innerHTML)
								});
						}

						if (lastDetectedTags !== tags) {
								console.log('checkTags: new tags detected - ' + tags);
								chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
								lastDetectedTags = tags;
						}
					}else {
						lastDetectedTags = '';
					}
				},

				init : function() {
				},
				
				prepareForRecording : function (options) {
					var clickSliderBegginnig = function(el)	{
						if(el == null)
							return;
						var rc = el.getBoundingClientRect()
						var ev1 = document.createEvent('MouseEvent');
						ev1.initMouseEvent(
							'mousedown',
							true, true,
							window, null,
							rc.x, rc.y, 0, 0,
							false, false, false, false,
							0, null);
						el.dispatchEvent(ev1);

						var ev2 = document.createEvent('MouseEvent');
						ev2.initMouseEvent(
							'mouseup',
							true, true,
							window, null,
							rc.x+1, rc.y+1, 0, 0,
							false, false, false, false,
							0, null);
						el.dispatchEvent(ev2);
					}
	
					if(options.seekToStart)
						clickSliderBegginnig(document.querySelector('div.f102imk2.f96or0t.fm7btqz.fbz22yt.fnw5pyd'))
					if(options.maxVolume) {
						var el = document.querySelector('div.fq40py8 > div.f1h19n93.fmd0pmj.f12c980i.tooltip > div.f5p8swb.fedftkt.f1mkdbs3.f5qimo3.f1nxf0rp.f1ylp05h');
						if(el) {
							el.parentNode.parentNode.style.display='';
							clickSliderBegginnig(document.querySelector('input.f1ujv3f4.f10krlro.fldyrrl.f1hjw26z'));
						}
					}
					if(options.fullscreen) {
						var button = document.querySelector('button.atvwebplayersdk-fullscreen-button:not(.toggled)');
						if(button) button.click();
					} else {
						var button = document.querySelector('button.atvwebplayersdk-fullscreen-button.toggled');
						if(button) button.click();
					}	
				},

				getFragmentToSkipStatus : function() {
					return document.getElementsByClassName('atvwebplayersdk-skipelement-button').length != 0 || document.getElementsByClassName('atvwebplayersdk-nextupcard-show').length != 0;
				},

				getFragmentToSkipTitle : function() {
					if (document.getElementsByClassName('atvwebplayersdk-skipelement-button').length != 0) {
						return 'Intro';
					}

					if (document.getElementsByClassName('atvwebplayersdk-nextupcard-show').length != 0) {
						return 'Credits';
					}

					return ' ';
				}
			}
		" + @"
				var DisneyController = {
				checkTags: function () {
					// Disney+
					var titleNode = document.querySelector('div.title-field');
					if (titleNode != null && titleNode.innerHTML.length != 0) {
						var tvSeriesInfo = document.querySelector('div.subtitle-field');
						var bTvSeriesEpisode = tvSeriesInfo != null && tvSeriesInfo.innerHTML.length != 0;
						var tags = '';						

						if (bTvSeriesEpisode) {
							// that's a TV Series episode
							var decodedTvSeriesInfo = htmlDecode(tvSeriesInfo.innerHTML);
							tags = JSON.stringify(
							{ 
								Url: window.location.href,
								IsUrlGoodForBatchRecording: true,
								ContentType: 'TvSeriesEpisode',
								Title: htmlDecode(titleNode.innerHTML),
								SeasonNumber: decodedTvSeriesInfo.split(' ')[0].split(':')[0].replace( /^\D+/g, ''),
								EpisodeNumber: decodedTvSeriesInfo.split(' ')[0].split(':')[1].replace( /^\D+/g, ''),
								EpisodeTitle: decodedTvSeriesInfo.substr(decodedTvSeriesInfo.indexOf(' ') + 1)
							});
					}
						else {
							// that's a movie
							tags = JSON.stringify(
								{ 
									Url: window.location.href,
									IsUrlGoodForBatchRecording: true,
									ContentType: 'Movie',
									Title: htmlDecode(titleNode.innerHTML)
								});
						}

						if (lastDetectedTags !== tags) {
								console.log('checkTags: new tags detected - ' + tags);
								chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
								lastDetectedTags = tags;
						}
					}else {
						lastDetectedTags = '';
					}
				},

				init : function() {
				},

				prepareForRecording : function(options) {
					var player = document.getElementsByTagName('video')[0];
					var clickSliderBegginnig = function(el)	{
						if(el == null)
							return;
						var rc = el.getBoundingClientRect();
						var downEvent = new PointerEvent(""pointerdown"",
							{pointerId: 1, bubbles: true, cancelable: true, pointerType: ""pointerdown"",
							width: 1, height: 1,  isPrimary: true,
							clientX: rc.x, clientY: rc.y + rc.height/2 });
						el.dispatchEvent(downEvent);
						var upEvent = new PointerEvent(""pointerup"",
							{pointerId: 1, bubbles: true, cancelable: true, pointerType: ""pointerup"",
							width: 1, height: 1, isPrimary: true,
							clientX: downEvent.clientX, clientY: downEvent.clientY });
							el.dispatchEvent(upEvent);
						}
					if(options.seekToStart)
						clickSliderBegginnig(document.querySelector('div.slider-container[tabindex=""0""]'));
					player.muted = false;
					if(options.maxVolume)
						player.volume=1;
					// ignore fullscreen as it already plays in fullscreen and further interactions will mess up MSAA tagging
				},

				getFragmentToSkipStatus : function() {
					return document.getElementsByClassName('skip__button').length != 0 || document.querySelector(""button[data-testid='up-next-play-button']"") != null;
				},

				getFragmentToSkipTitle : function() {
					if (document.getElementsByClassName('skip__button').length != 0) {
						return 'Intro';
					}

					if (document.querySelector(""button[data-testid='up-next-play-button']"") != null) {
						return 'Credits';
					}

					return ' ';
				}
			}

		" + @"
				var AppleTvController = {
				checkTags: function () {
						var tags = '';
						if (typeof lastDetectedTags == ""undefined"")
							lastDetectedTags = '';
					
						var isGood = document.title.search(/ \| Apple" + "\u00A0" + @"TV\+/) != -1;
						if(isGood) {
							var isMovie = window.location.href.search('/movie/') != -1;
							var	title = document.title.replace(/ \| Apple" + "\u00A0" + @"TV\+/, '');
							tags = JSON.stringify(
							{ 
								Url: window.location.href,
								IsUrlGoodForBatchRecording: true,
								ContentType: isMovie?'Movie':'TvSeriesEpisode',
								Title: title,
								SeasonNumber: 0,
								EpisodeNumber: 0,
								EpisodeTitle: ''
							});
						}

						if (lastDetectedTags !== tags) {
							console.log('checkTags: new tags detected - ' + tags);
							chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
							lastDetectedTags = tags;
						}
					
				},
				
				init : function() {
					GenericController.init();
				},

				prepareForRecording : function (options) {
					GenericController.prepareForRecording(options);
				},

				getFragmentToSkipStatus : function() {
					return false;
				},

				getFragmentToSkipTitle : function() {
					return '';
				}
			}
		" + @"
				var JoynController = {
					checkTags: function () {
						var tags = '';
						if (typeof lastDetectedTags == ""undefined"")
							lastDetectedTags = '';
					
						var isGood = document.title.search(/ \| Joyn/) != -1;
						if(isGood) {
							var isMovie = window.location.href.search('/serien/') == -1;
							var	title = document.title.replace(/ streamen \| Joyn/, '');
							title = title.replace(/ \| Joyn/, '');
							tags = JSON.stringify(
							{ 
								Url: window.location.href,
								IsUrlGoodForBatchRecording: true,
								ContentType: isMovie?'Movie':'TvSeriesEpisode',
								Title: title,
								SeasonNumber: 0,
								EpisodeNumber: 0,
								EpisodeTitle: ''
							});
						}

						if (lastDetectedTags !== tags) {
							console.log('checkTags: new tags detected - ' + tags);
							chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
							lastDetectedTags = tags;
						}
					
					},
				
					init : function() {},

					prepareForRecording : function(options) {
						var player = document.getElementsByTagName('video')[0];
						if(options.seekToStart)
							player.currentTime = 0;
						player.muted = false;
						if(options.maxVolume)
							player.volume=1;
						// ignore fullscreen as it already plays in fullscreen and further interactions will mess up MSAA tagging
					},

					getFragmentToSkipStatus : function() {return false;},

					getFragmentToSkipTitle : function() { return ''; }
				}
		" + @"
				var GenericController = {
				checkTags: function () {
					// unknown source
					var tags = '';						
					if (typeof lastDetectedTags == ""undefined"") {
						lastDetectedTags = '';
					}

					tags = JSON.stringify(
					{ 
						Url: window.location.href,
						IsUrlGoodForBatchRecording: true,
						ContentType: 'Movie',
						Title: htmlDecode(document.title)
					});

					if (lastDetectedTags !== tags) {
						console.log('New tags detected: ' + tags + ', old tags:' + lastDetectedTags);
						chrome.webview.hostObjects.captureEventsBinding.TagsDetectedAsJson(tags);
						lastDetectedTags = tags;
					}
				},

				init : function() {
					setTimeout(executeCustomSiteAction, 500);
				},

				prepareForRecording : function (options) {
					console.log('prepareForRecording');
					
					videoInfo = getVideoInfo();
					if (videoInfo == null) {
						console.log('hackVideo: videoInfo = null');
						return;
					}
					var video = videoInfo.video;
					if(options.seekToStart)
						video.currentTime = 0;
					
					video.muted = false;
					if(options.maxVolume)
						video.volume = 1;
					
					if(options.fullscreen)
						video.webkitRequestFullscreen();
					else 
						document.webkitExitFullscreen();
				},				
				
				getFragmentToSkipStatus : function() {
					return false;
				},

				getFragmentToSkipTitle : function() {
					return '';
				}
			}	
				
" + @"
				function executeCustomSiteAction() {
					console.log('executeCustomSiteAction: done: ' + document.executedCustomSiteAction + ', count: ' + document.executedCustomSiteActionCount);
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
						else
							setTimeout(executeCustomSiteAction, 1000);
				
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
					if (executeCustomActionAppleTv()) return true;
					
					return false;
				}
				
				
				function isYoutube() {
					return urlContains('youtube');
				}
				
				function isTvNow() {
					return urlContains('tvnow.de');
				}
				
				function executeCustomActionTvNow() {
				    if (!isTvNow()) return false;
				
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
				var appleTimer = null;
				function checkAppleTags() {
					newNodeInserted();
					if (isAppleTv()) appleTimer = setTimeout(checkAppleTags, 2000);
				}
				function clearAppleTimer() {clearTimeout(appleTimer); appleTimer = null;}
				function executeCustomActionAppleTv() {
					if (!isAppleTv()) {
						if(appleTimer != null) clearAppleTimer()
						return false;
					}
					else {
						if(appleTimer == null) checkAppleTags();
					}

					var btn = document.querySelector('button.product-page__cta-button--play');
					if (btn == null) {
						console.log('executeCustomActionAppleTv: exit'); 
						return false;
					}

					var videos = getAppleTvVideo();
					if (videos != null && videos.length > 0) {
						console.log('executeCustomActionAppleTv() got video. exit');
						return false;
					}

					btn.click();
					console.log('executeCustomActionAppleTv() - clicked');
					clearAppleTimer()
					// repeat until button exists
					setTimeout(executeCustomActionAppleTv, 5000);
					return true;
				}
				
				function isZDF() {
					return urlContains('zdf.de');
				}
				
				function executeCustomActionZDF() {
				    if (!isZDF()) return false;
				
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
				" + @"
			var currentController = selectController();
			currentController.init();

			function selectController() {
				if(urlContains('netflix.'))
					return NetflixController;
				if(urlContains('amazon.'))
					return AmazonController;
				if(urlContains('disneyplus.'))
					return DisneyController;
				if(urlContains('tv.apple.'))
					return AppleTvController;
				if(urlContains('joyn.de'))
					return JoynController;
				return GenericController;
			}
			function checkTags() { return currentController.checkTags(); }
			function prepareForRecording(options) { return currentController.prepareForRecording(options); }
			function getFragmentToSkipStatus() {return currentController.getFragmentToSkipStatus(); }
			function getFragmentToSkipTitle() {return currentController.getFragmentToSkipTitle(); }

" + js;
			}

        /// <summary>
        /// disposing is true when called from Dispose(). False is the conventional finalizer path,
        /// but this class declares no finalizer, so only a subclass could pass it. Both branches
        /// end in ReleaseUnmanaged, so the flag changes no outcome here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Managed cleanup is reached only when disposing is true, as the pattern requires.
                DisposeManaged();
            }
            else
            {
                ReleaseUnmanaged();
            }
        }

        /// <summary>
        /// Public entry of the pattern. Repeated calls just repeat the same empty work, since no
        /// step changes any state.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the runtime not to run a finalizer for this object. With no finalizer declared
            // here, it matters only for a subclass that adds one.
            GC.SuppressFinalize(this);
        }
	}
}
