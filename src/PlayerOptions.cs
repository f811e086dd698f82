/*
 * The player's options: master volume, render quality, object detail, clip shaders, recycle
 * confirmation and the version prompt. A new player starts from the defaults of the device,
 * found by SystemInfo.deviceModel in the DeviceConfigList resource (its "default" entry when the
 * model is not listed). Kept in the plain CONFIG store; Flush writes them out.
 */
using UnityEngine;
using System;

public class PlayerOptions {

	public enum GraphicsObjectDetailValue {
		NAKED,
		LOW,
		MEDIUM,
		HIGH
	};

	public enum GraphicsRenderQualityValue {
		FAST,
		BALANCED,
		PRETTY
	};

	public enum ClipShaderValue {
		UNKNOWN,
		KNOWN_CLIP_SHADERS_NOT_ALLOWED,
		KNOWN_CLIP_SHADERS_ALLOWED,
		ENABLED,
		DISABLED
	};

	private const string fileName = "tr3_options.xml";
	private const string deviceListName = "DeviceConfigList";
	private const string defaultDeviceKey = "default";

	private static PlayerOptions options = null;

	private NVStore nvstore;
	private DeviceConfig device;

	public float MasterVolume;
	public GraphicsRenderQualityValue RenderQuality;
	public GraphicsObjectDetailValue ObjectDetail;
	public ClipShaderValue AllowClipShaders;
	public bool ConfirmRecycle;
	public bool IgnoreVersionPrompt;

	protected PlayerOptions() {
		DeviceConfigList list = Resources.Load(deviceListName) as DeviceConfigList;
		foreach (DeviceConfig config in list.devices) {
			if (config.key == SystemInfo.deviceModel || (device == null && config.key == defaultDeviceKey)) {
				device = config;
			}
		}

		nvstore = new NVStore(fileName, NVStore.Profile.CONFIG, null);
		if (!Read()) {
			InitializeNew();
			Flush();
		}
	}

	public static PlayerOptions Options {
		get {
			if (options == null) {
				options = new PlayerOptions();
			}
			return options;
		}
	}

	/// <summary>
	/// The key of the device whose defaults apply.
	/// </summary>
	public string Device {
		get { return device.key; }
	}

	/// <summary>
	/// The render quality by name, as the options popup lists it.
	/// </summary>
	public string GraphicsRenderQuality {
		get { return RenderQuality.ToString(); }
		set { RenderQuality = (GraphicsRenderQualityValue)Enum.Parse(typeof(GraphicsRenderQualityValue), value, true); }
	}

	/// <summary>
	/// The object detail by name, as the options popup lists it.
	/// </summary>
	public string GraphicsObjectDetail {
		get { return ObjectDetail.ToString(); }
		set { ObjectDetail = (GraphicsObjectDetailValue)Enum.Parse(typeof(GraphicsObjectDetailValue), value, true); }
	}

	protected void InitializeNew() {
		MasterVolume = 1.0f;
		RenderQuality = device.defaultQuality;
		ObjectDetail = device.defaultDetail;
		AllowClipShaders = device.supportsClipShaderInstruction;
		ConfirmRecycle = true;
		IgnoreVersionPrompt = false;
	}

	protected bool Read() {
		if (!nvstore.Read()) {
			return false;
		}
		NVStore.NGroup root = nvstore.Root;
		MasterVolume = root.GetValueFloat("masterVolume", 1.0f);
		RenderQuality = (GraphicsRenderQualityValue)root.GetValueInt("renderQuality", (int)device.defaultQuality);
		ObjectDetail = (GraphicsObjectDetailValue)root.GetValueInt("objectDetail", (int)device.defaultDetail);
		AllowClipShaders = (ClipShaderValue)root.GetValueInt("allowClipShaders", (int)device.supportsClipShaderInstruction);
		ConfirmRecycle = root.GetValueInt("confirmRecycle", 1) > 0;
		IgnoreVersionPrompt = root.GetValueInt("ignoreVersionPrompt", 0) > 0;
		return true;
	}

	public bool Flush() {
		NVStore.NGroup root = nvstore.Root;
		root.AddValue("masterVolume", MasterVolume);
		root.AddValue("renderQuality", (int)RenderQuality);
		root.AddValue("objectDetail", (int)ObjectDetail);
		root.AddValue("allowClipShaders", (int)AllowClipShaders);
		root.AddValue("confirmRecycle", ConfirmRecycle ? 1 : 0);
		root.AddValue("ignoreVersionPrompt", IgnoreVersionPrompt ? 1 : 0);
		return nvstore.Commit();
	}
}
