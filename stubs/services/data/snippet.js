/* Stand-in for the page snippets' scripts (analytics.js, gtag/js, addthis_widget.js, sniff.js, fbevents.js), served
   by stubs/services/web.py: it loads, so the page's own snippet code runs, and sends nothing anywhere. */
