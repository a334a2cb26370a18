/* Stand-in for Google reCAPTCHA's api.js (served by stubs/services/recaptcha.py): grecaptcha.render draws a checkbox
   and a hidden g-recaptcha-response field; ticking the box fetches a token that only this stand-in's siteverify accepts. */
(function () {
    var tokenUrl = '%TOKEN_URL%';
    var widgets = [];
    window.grecaptcha = {
        render: function (container, parameters) {
            var element = typeof container === 'string' ? document.getElementById(container) : container;
            var id = widgets.length;
            var field = document.createElement('textarea');
            field.name = 'g-recaptcha-response';
            field.style.display = 'none';
            var label = document.createElement('label');
            var box = document.createElement('input');
            box.type = 'checkbox';
            box.onchange = function () {
                field.value = '';
                if (!box.checked) return;
                var request = new XMLHttpRequest();
                request.open('GET', tokenUrl + '?k=' + encodeURIComponent(parameters.sitekey));
                request.onload = function () { field.value = JSON.parse(request.responseText).token || ''; };
                request.send();
            };
            label.appendChild(box);
            label.appendChild(document.createTextNode(" I'm not a robot (reCAPTCHA stand-in)"));
            element.appendChild(label);
            element.appendChild(field);
            widgets.push(field);
            return id;
        },
        getResponse: function (id) { return widgets[id || 0] ? widgets[id || 0].value : ''; },
        reset: function (id) { if (widgets[id || 0]) widgets[id || 0].value = ''; }
    };
    var script = document.currentScript;
    var onload = script && /[?&]onload=([^&]+)/.exec(script.src);
    if (onload && typeof window[onload[1]] === 'function') window[onload[1]]();
})();
